using System;
using System.Collections.Generic;
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow;
using IXVEVO.SecurityDashboard.Sdk.UI;

namespace IXVEVO.SecurityDashboard.Host.UI.Settings;

/// <summary>
/// The settings tabs, in the order the settings page lists them: General, Support tools, About.
/// </summary>
public sealed class SettingsManager(IViewManager viewManager) : ISettingsManager
{
    public Guid GeneralTabId { get; } = new("6F0D5C2A-3B7E-4E55-9C1F-2A8D4B6E7C01");

    public Guid SupportToolsTabId { get; } = new("6F0D5C2A-3B7E-4E55-9C1F-2A8D4B6E7C02");

    public Guid AboutTabId { get; } = new("6F0D5C2A-3B7E-4E55-9C1F-2A8D4B6E7C03");

    /// <summary>
    /// The tab view models are single instances, so each call hands out the same pages.
    /// </summary>
    public IEnumerable<SettingsItemViewModel> GetSettings() =>
    [
        new(Strings.SettingsTab_General, GeneralTabId, viewManager.GetViewModel<SettingsGeneralViewModel>()),
        new(Strings.SettingsTab_SupportTools, SupportToolsTabId, viewManager.GetViewModel<SettingsSupportToolsViewModel>()),
        new(Strings.SettingsTab_About, AboutTabId, viewManager.GetViewModel<SettingsAboutViewModel>()),
    ];
}
