/*
 * Severity levels backed by uint; HpLogger writes the member's name, not its number, into each
 * entry.
 */
namespace IXVEVO.SureRun.Ready.Logging
{
    public enum Level : uint
    {
        TraceIn = 0,
        TraceOut = 1,
        Verbose = 2,
        Information = 3,
        Warning = 4,
        Error = 5,
        Diag = 6,
        SuccessAudit = 7,
        FailureAudit = 8,
        Never = 99,
        Critical = 100
    }
}
