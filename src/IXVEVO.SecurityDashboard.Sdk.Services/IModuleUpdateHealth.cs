/*
 * Lets a module push its health, status text and message to the host.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Services
{
    public interface IModuleUpdateHealth
    {
        void UpdateHealth(SdkIdentifier sdkIdentifier, ApplicationHealth appHealth);

        void UpdateModuleStatusText(SdkIdentifier sdkIdentifier, string statusText);

        /// <summary>
        /// When omitted, the help text is empty and the colour bar shows.
        /// </summary>
        void UpdateModuleMessage(SdkIdentifier sdkIdentifier, string message, string helpInfo = "", bool showColorBar = true);
    }
}
