#nullable enable
using System.Globalization;
using System.Resources;
using System.Runtime.CompilerServices;

namespace IXVEVO.SecurityDashboard.Host.UI.Resources;

/// <summary>
/// The texts of Strings.resx; each property reads the entry of its own name for the current UI
/// culture.
/// </summary>
internal static class Strings
{
    private static ResourceManager? resourceMan;

    internal static ResourceManager ResourceManager =>
        resourceMan ??= new ResourceManager("IXVEVO.SecurityDashboard.Host.UI.Resources.Strings", typeof(Strings).Assembly);

    internal static CultureInfo? Culture { get; set; }

    private static string Get([CallerMemberName] string name = "") => ResourceManager.GetString(name, Culture)!;

    internal static string Title => Get();
    internal static string SdkIdentifierDescription => Get();
    internal static string MenuItem_Dashboard => Get();
    internal static string MenuItem_SecurityAlerts => Get();
    internal static string MenuItem_Settings => Get();
    internal static string MenuItem_Help => Get();
    internal static string MenuItem_About => Get();
    internal static string ContextMenuItem_Open => Get();
    internal static string TrayIconTooltipActionRecommended => Get();
    internal static string TrayIconTooltipNoActionRequired => Get();
    internal static string DashboardCardDesc => Get();
    internal static string StatusIconDesc_Default => Get();
    internal static string StatusIconDesc_Error => Get();
    internal static string StatusIconDesc_Normal => Get();
    internal static string StatusIconDesc_Warning => Get();
    internal static string AlertDesc => Get();
    internal static string NewAlertsLabel => Get();
    internal static string OptInButton => Get();
    internal static string QuickActionNotificationName => Get();
    internal static string WarningWindowName => Get();
    internal static string UnsavedChangesWarning => Get();
    internal static string UnsavedChangesConfirmation => Get();
    internal static string ShutdownText1 => Get();
    internal static string ProgressSavingText => Get();
    internal static string ProgressLoadingText => Get();
    internal static string ProvidePINTitle => Get();
    internal static string PINDoesNotMeetRequirements => Get();
    internal static string PINDoesNotMatch => Get();
    internal static string PINInvalidCharacter => Get();
    internal static string BiosPasswordNoAttemptsRemaining => Get();
    internal static string BiosPasswordOneAttemptRemaining => Get();
    internal static string BiosPasswordAttemptsRemaining => Get();
    internal static string GenericMessageDialogIconName_Information => Get();
    internal static string GenericMessageDialogIconName_Warning => Get();
    internal static string GenericMessageDialogIconName_Error => Get();
    internal static string GenericMessageDialogIconName_Confirmation => Get();
    internal static string IconName_Success => Get();
    internal static string IconName_Warning => Get();
    internal static string EnableLoggingCheckBox => Get();
    internal static string LoggingRestartText => Get();
    internal static string SendReportText => Get();
    internal static string SendReportTextManagedUser => Get();
    internal static string SendReportSuccess => Get();
    internal static string SendReportSuccessManagedUser => Get();
    internal static string SendReportPartialSuccess => Get();
    internal static string SendReportFailed => Get();
    internal static string SendReportTooBig => Get();
    internal static string SaveReportDialogTitle => Get();
    internal static string SaveReportFileFilter => Get();
    internal static string SaveReportFilePrefix => Get();
    internal static string SaveReportSuccess => Get();
    internal static string SaveReportFailed => Get();
    internal static string ClearLogsDialogTitle => Get();
    internal static string ClearLogsDialogMessage => Get();
    internal static string ClearLogsSuccess => Get();
    internal static string ClearLogsFailed => Get();
    internal static string ComputerID_DefaultValue => Get();
    internal static string FeedbackHyperlinkText => Get();
    internal static string UnsupportedReasonSDKVersion => Get();
    internal static string UnsupportedReasonUnprotected => Get();
    internal static string DefaultErrorMessage => Get();
    internal static string TpmDisabledError => Get();
    internal static string InvalidPinError => Get();
    internal static string TpmClearedError => Get();
    internal static string SettingsTab_General => Get();
    internal static string SettingsTab_SupportTools => Get();
    internal static string SettingsTab_About => Get();
}
