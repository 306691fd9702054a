using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules;

/// <summary>
/// Describes one module of a module assembly: its type, its identity and the registrations it
/// needs in the scope that creates it.
/// </summary>
public interface IModuleInfo
{
    Type ModuleType { get; }
    SdkIdentifier SdkIdentifier { get; }
    void RegisterComponents(ContainerBuilder containerBuilder);
}
