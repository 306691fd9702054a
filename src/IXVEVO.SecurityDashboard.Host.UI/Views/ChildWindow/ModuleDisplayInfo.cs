/*
 * Holds one module's About entry; AccessibleName joins Title and DisplayVersion with a space for
 * screen readers.
 */
namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    public class ModuleDisplayInfo
    {
        public string Title { get; set; } = string.Empty;
        public string ModuleVersion { get; set; } = string.Empty;
        public string DisplayVersion { get; set; } = string.Empty;
        public string AboutText { get; set; } = string.Empty;
        public string AccessibleName => Title + " " + DisplayVersion;
    }
}
