/*
 * Gives config and logs folders, and a data folder per SDK identifier.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.Honeycomb.Sdk.Win10.Directories;

public interface ISdkDirectories
{
    string ResolveDataDirectory(SdkIdentifier sdkIdentifier);
    string ConfigDirectory { get; }
    string LogsDirectory   { get; }
}
