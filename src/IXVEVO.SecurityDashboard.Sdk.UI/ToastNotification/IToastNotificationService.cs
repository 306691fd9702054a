namespace IXVEVO.SecurityDashboard.Sdk.UI.ToastNotification;

public interface IToastNotificationService
{
    /// <summary>
    /// Shows the control in a toast at the screen's corner and completes with the result it
    /// closed with, or null.
    /// </summary>
    Task<object?> ShowToastNotificationAsync(string title, CustomToastControl customToastControl, bool autoClose = true);
}
