using IXVEVO.Honeycomb.Sdk.Win10.Directories;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.Honeycomb.Sdk.Win10.Configuration;

public interface ISdkConfigurationManager
{
    /// <summary>
    /// Reads the component's settings from its JSON file in the config directory. Throws when the
    /// file is missing, unreadable or malformed.
    /// </summary>
    Task<T> LoadConfigurationAsync<T>(ISdkDirectories sdkDirectories, SdkIdentifier sdkIdentifier, CancellationToken cancellationToken);
}
