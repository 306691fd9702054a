/*
 * Through the assembly attribute, declares a test module assembly with two modules, and each
 * module's info registers that module type as a single Autofac instance. ElevatedModule carries
 * the elevation mark through its interface and also answers module API calls, while PlainModule
 * has neither. The elevated-process tests load this assembly and expect only the marked module to
 * stay loaded and to answer.
 */
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.SecurityDashboard.Sdk.Modules;
using IXVEVO.SecurityDashboard.SystemInterfaces.ModuleApi;

[assembly: HoneycombSdkModuleAssembly(typeof(ElevatedTestModule.TestModuleAssembly))]

namespace ElevatedTestModule;

public class TestModuleAssembly : IModuleAssembly
{
    public IReadOnlyCollection<IModuleInfo> ModuleInfos { get; } =
        [new TestModuleInfo<ElevatedModule>(ElevatedModule.Identifier), new TestModuleInfo<PlainModule>(PlainModule.Identifier)];
}

/// <summary>
/// One generic info serves both modules: ModuleType and the registered type are both TModule, and
/// the identifier comes in through the constructor.
/// </summary>
public class TestModuleInfo<TModule>(SdkIdentifier sdkIdentifier) : IModuleInfo where TModule : IModule
{
    public Type ModuleType => typeof(TModule);
    public SdkIdentifier SdkIdentifier { get; } = sdkIdentifier;
    public void RegisterComponents(ContainerBuilder containerBuilder) => containerBuilder.RegisterType<TModule>().SingleInstance();
}

[ModuleRequiresElevation]
public interface IElevatedModule : IModule
{
}

/// <summary>
/// Answers its module API with the request's data upper-cased and return code 7.
/// </summary>
public class ElevatedModule : IElevatedModule, IModuleApiExecutor
{
    public static readonly SdkIdentifier Identifier = new(Guid.Parse("5C0E2B7A-3D41-4F8E-A6B2-91D7E0C4F123"), SdkSystem.Module, "Elevated Test Module");
    public SdkIdentifier SdkIdentifier => Identifier;
    public Version Version { get; } = new(1, 0);
    public DataOut InvokeMethod(DataIn message) => new() { ReturnCode = 7, Data = message.Data.ToUpperInvariant() };
}

public class PlainModule : IModule
{
    public static readonly SdkIdentifier Identifier = new(Guid.Parse("A1B2C3D4-0E1F-4A5B-8C7D-6E5F4A3B2C1D"), SdkSystem.Module, "Plain Test Module");
    public SdkIdentifier SdkIdentifier => Identifier;
    public Version Version { get; } = new(1, 0);
}
