namespace IXVEVO.SecurityDashboard.Sdk.Services.Alerts;

/// <summary>A security alert a module reports.</summary>
public interface IAlert
{
    /// <summary>Icon of the alert's type: a URI string, an image, an icon or a bitmap.</summary>
    object Icon { get; }

    /// <summary>Text describing the alert's type.</summary>
    string Type { get; }

    AlertSource Source { get; }

    DateTime DateTime { get; }

    /// <summary>Name of the filter group the alert is listed under.</summary>
    string Filter { get; }
}
