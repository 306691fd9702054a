namespace IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow;

/// <summary>
/// What a message dialog closed with.
/// </summary>
public sealed class MessageDialogResult
{
    public MessageDialogResponse Response { get; set; }

    public enum MessageDialogResponse
    {
        Ok,
        Cancel,
        Yes,
        No,

        /// <summary>
        /// The answer that goes on with a confirmation (OK and Cancel buttons), so the same value
        /// as Ok.
        /// </summary>
        Positive = Ok,
    }
}
