namespace IXVEVO.SecurityDashboard.Sdk.Services.Alerts;

/// <summary>Where an alert comes from, as shown to the user.</summary>
public sealed class AlertSource
{
    /// <summary>A URI string, an image, an icon or a bitmap.</summary>
    public object Icon { get; set; } = string.Empty;

    public string DisplayText { get; set; } = string.Empty;
}
