/*
 * Each flag is its own bit, so sets combine with | and Contains tests them together.
 */
namespace IXVEVO.SecurityDashboard.Sdk.Services;

/// <summary>Features the installed suite switches on.</summary>
[Flags]
public enum SuiteFeatureFlags
{
    None = 0,
    Telemetry = 1 << 0,
    FatTrial = 1 << 1,
    PrivacyNotice = 1 << 2,
    SuppressEULA = 1 << 3,
    ShowFeedback = 1 << 4,
    WcsService = 1 << 5,
    WindowsConnector = 1 << 6,
    SaveReport = 1 << 7,
    ClearLogs = 1 << 8,
    /// <summary>
    /// Value 512; a new flag takes 1 &lt;&lt; 10.
    /// </summary>
    SaveLogging = 1 << 9,
}
