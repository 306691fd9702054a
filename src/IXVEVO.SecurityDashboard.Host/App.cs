/*
 * Starts the WPF application by applying the UI styles, then hands the raw command-line arguments
 * to a HostBootstrapper through Setup and then Start. It also listens for Windows user-preference
 * changes and reapplies the styles when a change needs a new theme.
 */
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Host.UI;
using IXVEVO.SecurityDashboard.Host.UI.Resources;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using Microsoft.Win32;
using System;
using System.Windows;

namespace IXVEVO.SecurityDashboard.Host
{
    public partial class App : Application
    {
        /// <summary>
        /// The Id of this identifier is also used to build the event names in SupportedAppEvents,
        /// so changing the Guid renames those events.
        /// </summary>
        public static readonly SdkIdentifier SdkIdentifier = new SdkIdentifier(
            new Guid("BF3BD916-BA10-433D-861E-E5B127D221EA"),
            Honeycomb.Sdk.Win10.Identifiers.SdkSystem.Presentation,
            Strings.SdkIdentifierDescription);

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            UI.Styles.Initialize(this);
            SystemEvents.UserPreferenceChanged += SystemEvents_UserPreferenceChanged;

            // Stylet's order: OnStart (single instance, switches), ConfigureBootstrapper, Launch;
            // the application's exit runs OnExit.
            HostBootstrapper bootstrapper = new();
            bootstrapper.Setup(this);
            bootstrapper.Start(e.Args);
        }

        private void SystemEvents_UserPreferenceChanged(object sender, UserPreferenceChangedEventArgs e)
        {
            // Preference categories that need no theme change are ignored, so the styles are not
            // rebuilt.
            if (ThemeHelper.RequiresThemeChange(e.Category))
            {
                UI.Styles.Initialize(this);
            }
        }
    }
}
