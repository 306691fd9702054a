namespace IXVEVO.SecurityDashboard.Sdk.Modules;

/// <summary>A notification that shows a line of text.</summary>
public class MessageNotification : Notification
{
    public MessageNotification(string id, string image, string actionMessage)
        : base(id, image)
    {
        ActionMessage = actionMessage;
    }

    public string ActionMessage { get; }
}
