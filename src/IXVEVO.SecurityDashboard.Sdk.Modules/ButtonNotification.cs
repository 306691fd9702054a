namespace IXVEVO.SecurityDashboard.Sdk.Modules;

/// <summary>A message notification with a button; the button calls CustomEventHandler.</summary>
public class ButtonNotification : MessageNotification
{
    public ButtonNotification(string id, string image, string actionMessage, string buttonContent)
        : base(id, image, actionMessage)
    {
        ButtonContent = buttonContent;
    }

    public string ButtonContent { get; }

    public EventHandler? CustomEventHandler { get; set; }
}
