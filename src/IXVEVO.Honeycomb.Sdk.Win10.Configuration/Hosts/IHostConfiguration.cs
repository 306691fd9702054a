using System.Globalization;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.Honeycomb.Sdk.Win10.Configuration.Hosts;

public interface IHostConfiguration
{
    /// <summary>
    /// Identifies the host.
    /// </summary>
    SdkIdentifier SdkIdentifier { get; }

    /// <summary>
    /// The system's default culture.
    /// </summary>
    CultureInfo DefaultCulture { get; }

    /// <summary>
    /// The culture of the host's localized user interface.
    /// </summary>
    CultureInfo LocalizedCulture { get; }
}
