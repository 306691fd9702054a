/*
 * Turns a root folder choice into directory paths, and an identifier into a path segment.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.Honeycomb.Sdk.Win10.Directories;

public interface ISdkDirectoryResolver
{
    ISdkDirectories ResolveSdkDirectories(SdkRootDirectory rootDirectory);

    string GetSdkIdentifierPathFragment(SdkIdentifier sdkIdentifier);
}
