namespace IXVEVO.SecurityDashboard.Host.UI.Views.HostWindow
{
    /// <summary>
    /// Contains information about host application to be displayed in the UI.
    /// </summary>
    public class ApplicationDisplayInfo
    {
        #region Public properties

        /// <summary>
        /// Gets application title.
        /// </summary>
        public string Title { get; set; } = string.Empty;

        /// <summary>
        /// Gets application version.
        /// </summary>
        public string Version { get; set; } = string.Empty;

        /// <summary>
        /// Gets application copyright.
        /// </summary>
        public string Copyright { get; set; } = string.Empty;

        #endregion
    }
}
