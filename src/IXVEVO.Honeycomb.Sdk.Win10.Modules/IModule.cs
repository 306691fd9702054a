/*
 * Exposes a module's identifier and version.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules;

public interface IModule
{
    SdkIdentifier SdkIdentifier { get; }
    Version Version { get; }
}
