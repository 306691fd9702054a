namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    /// <summary>
    /// Contains information about a module to be displayed in the UI.
    /// </summary>
    public class ModuleDisplayInfo
    {
        #region Properties

        /// <summary>
        /// Used as the screen-reader name, for example "Scanner 1.2" from Title "Scanner" and
        /// DisplayVersion "1.2".
        /// </summary>
        public string AccessibleName => Title + " " + DisplayVersion;

        /// <summary>
        /// Gets module title.
        /// </summary>
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// Gets module version.
        /// </summary>
        public string ModuleVersion { get; set; } = string.Empty;

        /// <summary>
        /// Gets module display version.
        /// </summary>
        public string DisplayVersion { get; set; } = string.Empty;

        /// <summary>
        /// Gets module's "about" text.
        /// </summary>
        public string AboutText { get; set; } = string.Empty;

        #endregion
    }
}
