namespace IXVEVO.Honeycomb.Sdk.Win10.Modules;

/// <summary>
/// Marks an assembly as a module assembly and names its <see cref="IModuleAssembly"/> type.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly)]
public sealed class HoneycombSdkModuleAssemblyAttribute(Type moduleAssemblyType) : Attribute
{
    public Type ModuleAssemblyType { get; } = moduleAssemblyType;
}
