namespace IXVEVO.SecurityDashboard.Sdk.Modules;

/// <summary>
/// An entry a module puts in the host's notification area. The Id is unique per module: adding a
/// notification with an Id already shown replaces the shown one.
/// </summary>
public abstract class Notification
{
    protected Notification(string id, string image)
    {
        Id = id;
        Image = image;
    }

    public string Id { get; }

    /// <summary>Image source (path or URI) shown beside the entry; empty for none.</summary>
    public string Image { get; }

    public NotificationAreaSeverityType Severity { get; set; }

    /// <summary>Called when the user closes the entry.</summary>
    public EventHandler? CloseEventHandler { get; set; }
}
