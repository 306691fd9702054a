/*
 * Names for the show and shutdown app events, built from the SDK identifier's Id.
 */
namespace IXVEVO.SecurityDashboard.Host
{
    public static class SupportedAppEvents
    {
        public static string Show { get; } = $"{App.SdkIdentifier.Id}_SHOW";

        public static string Shutdown { get; } = $"Global\\{App.SdkIdentifier.Id}_SHUTDOWN";
    }
}
