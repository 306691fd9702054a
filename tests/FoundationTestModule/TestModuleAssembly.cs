/*
 * A minimal module assembly for the SDK attribute to name: its one module info has a fixed
 * identifier, and its RegisterComponents adds nothing to the Autofac container.
 */
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;

[assembly: HoneycombSdkModuleAssembly(typeof(FoundationTestModule.TestModuleAssembly))]

namespace FoundationTestModule;

public class TestModuleAssembly : IModuleAssembly
{
    public IReadOnlyCollection<IModuleInfo> ModuleInfos { get; } = [new TestModuleInfo()];
}

public class TestModuleInfo : IModuleInfo
{
    public Type ModuleType => typeof(TestModuleInfo);
    public SdkIdentifier SdkIdentifier { get; } = new(Guid.Parse("0F3C2D51-7A1B-4C6E-9D2A-5B8E4F1A2C3D"), SdkSystem.Module, "Test Module");
    public void RegisterComponents(ContainerBuilder containerBuilder) { }
}
