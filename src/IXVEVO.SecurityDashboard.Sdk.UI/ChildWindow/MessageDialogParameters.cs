namespace IXVEVO.SecurityDashboard.Sdk.UI.ChildWindow;

/// <summary>
/// The icon and the buttons of a message dialog.
/// </summary>
public sealed class MessageDialogParameters
{
    public MessageDialogImage Image { get; set; }

    public MessageDialogButtons Buttons { get; set; }

    public static MessageDialogParameters SimpleInformation() => new() { Image = MessageDialogImage.Information, Buttons = MessageDialogButtons.Ok };

    public static MessageDialogParameters SimpleWarning() => new() { Image = MessageDialogImage.Warning, Buttons = MessageDialogButtons.Ok };

    /// <summary>
    /// Asks to go on: OK goes on, Cancel stops.
    /// </summary>
    public static MessageDialogParameters SimpleConfirmation() => new() { Image = MessageDialogImage.Confirmation, Buttons = MessageDialogButtons.OkCancel };
}

public enum MessageDialogImage
{
    Information,
    Warning,
    Error,
    Confirmation,
}

public enum MessageDialogButtons
{
    Ok,
    OkCancel,
    YesNo,
    YesNoCancel,
}
