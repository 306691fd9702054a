using System;
using System.Collections.Generic;
using System.Linq;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.Sdk.UI;

namespace IXVEVO.SecurityDashboard.Host.UI.Settings;

/// <summary>
/// The settings tabs, in the order the settings page lists them: General, one tab per loaded
/// configurable module (by display rank; the module is the tab's view model and its tab id is the
/// module's SDK identifier id, which ConfigureModuleMessage selects), Support tools, About.
/// </summary>
public sealed class SettingsManager(IViewManager viewManager, IModuleLoader moduleLoader, IModuleDisplayOrder moduleDisplayOrder) : ISettingsManager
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
        .. moduleLoader.GetLoadedModules().OfType<IConfigurableModule>()
            .OrderBy(module => moduleDisplayOrder.GetDisplayOrderRank(module.SdkIdentifier))
            .Select(module => new SettingsItemViewModel(module.Title, module.SdkIdentifier.Id, module)),
        new(Strings.SettingsTab_SupportTools, SupportToolsTabId, viewManager.GetViewModel<SettingsSupportToolsViewModel>()),
        new(Strings.SettingsTab_About, AboutTabId, viewManager.GetViewModel<SettingsAboutViewModel>()),
    ];
}
