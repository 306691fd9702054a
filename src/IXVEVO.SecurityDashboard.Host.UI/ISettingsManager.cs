/*
 * Supplies the settings item view models, plus Guid identifiers for the General, Support Tools and
 * About tabs.
 */
using System;
using System.Collections.Generic;
using IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow;

namespace IXVEVO.SecurityDashboard.Host.UI
{
    public interface ISettingsManager
    {
        IEnumerable<SettingsItemViewModel> GetSettings();
        Guid GeneralTabId { get; }
        Guid SupportToolsTabId { get; }
        Guid AboutTabId { get; }
    }
}
