using System;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    public class ApplicationDisplayInfo
    {
        public string Title { get; set; } = string.Empty;
        public string Version { get; set; } = string.Empty;
        public string Copyright { get; set; } = string.Empty;
    }
}
