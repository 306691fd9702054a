/*
 * Holds the help, EULA, privacy, AI policy and feedback links as const strings, which are compiled
 * into callers, so changing one means rebuilding those callers.
 */
namespace IXVEVO.SecurityDashboard.Host.UI
{
    public static class UrlConstants
    {
        public const string HelpUrl = "https://help.vendor.example/console/11.0/index.html";

        public const string EulaUrl = "https://help.vendor.example/EULA/2021/eula.html";

        public const string PrivacyUrl = "https://www.vendor.example/us/en/privacy/ww-privacy.html";

        public const string AIPolicyUrl = "https://vendor.example";

        public const string FeedbackUrl = "https://feedback.vendor.example/survey";
    }
}
