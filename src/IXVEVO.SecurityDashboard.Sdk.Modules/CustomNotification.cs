namespace IXVEVO.SecurityDashboard.Sdk.Modules;

/// <summary>A notification whose content is the view bound to a view model.</summary>
public class CustomNotification : Notification
{
    protected CustomNotification(string id, object? customViewModel)
        : base(id, string.Empty)
    {
        CustomViewModel = customViewModel;
    }

    public object? CustomViewModel { get; }

    public static CustomNotification CreateFromViewModel(string id, object viewModel)
    {
        return new CustomNotification(id, viewModel);
    }

    /// <summary>Sets the severity and returns this notification, for chaining after creation.</summary>
    public CustomNotification WithSeverity(NotificationAreaSeverityType severity)
    {
        Severity = severity;
        return this;
    }
}
