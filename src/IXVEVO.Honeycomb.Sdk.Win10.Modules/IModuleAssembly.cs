namespace IXVEVO.Honeycomb.Sdk.Win10.Modules;

/// <summary>
/// The entry type of a module assembly, named by its <see cref="HoneycombSdkModuleAssemblyAttribute"/>.
/// </summary>
public interface IModuleAssembly
{
    IReadOnlyCollection<IModuleInfo> ModuleInfos { get; }
}
