namespace IXVEVO.SecurityDashboard.Sdk.Services.Alerts;

/// <summary>An alert whose details are a list of named texts.</summary>
public class AlertBasic : IAlert
{
    public object Icon { get; set; } = string.Empty;

    public string Type { get; set; } = string.Empty;

    public AlertSource Source { get; set; } = new();

    public DateTime DateTime { get; set; }

    public string Filter { get; set; } = string.Empty;

    public Dictionary<string, string> Details { get; set; } = new();
}
