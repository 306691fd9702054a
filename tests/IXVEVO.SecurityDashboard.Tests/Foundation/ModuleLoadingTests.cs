using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Services.DigitalSignature;
using IXVEVO.SecurityDashboard.Sdk.Logging;
using Xunit;

namespace IXVEVO.SecurityDashboard.Tests.Foundation;

public class ModuleLoadingTests
{
    // Two copies of one module assembly under the application directory; both hold a module with
    // the same identifier.
    [Fact]
    public void LocatorFindsAndLoaderLoadsModulesDroppingADuplicateId()
    {
        // The folders go under the entry assembly's directory, where the ApplicationDirectory
        // search root finds them.
        string appDirectory = Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly()!.Location)!;
        string relative = "modules-" + Guid.NewGuid().ToString("N");
        string module = Path.Join(AppContext.BaseDirectory, "FoundationTestModule.honeycomb.dll");
        Directory.CreateDirectory(Path.Join(appDirectory, relative, "a"));
        Directory.CreateDirectory(Path.Join(appDirectory, relative, "b"));
        File.Copy(module, Path.Join(appDirectory, relative, "a", "First.honeycomb.dll"));
        File.Copy(module, Path.Join(appDirectory, relative, "b", "Second.honeycomb.dll"));
        // Without the ".honeycomb.dll" suffix this file is not located, so the count stays at 2.
        File.WriteAllText(Path.Join(appDirectory, relative, "a", "Ignored.dll"), "");

        var container = new ContainerBuilder().RegisterModuleManagementComponents();
        // The loader components resolve against this logger and signature service.
        container.RegisterInstance<IHostLogger>(new HostLogger(CustomLoggingPolicies.Create(), CustomDestructuringPolicies.Create()));
        container.RegisterInstance<IDigitalSignatureService>(new DigitalSignatureService(CertificateSupportedOrganizationNames.GetList()));
        using var scope = container.Build();

        var results = scope.Resolve<IModuleAssemblyLocator>().FindModuleAssemblyPaths(
            [new ModuleAssemblySearchParameters(ModuleAssemblyRootSearchDirectory.ApplicationDirectory, relative)]).ToList();
        // One search parameter gives one result holding both copies, from "a" and "b".
        Assert.Equal(2, Assert.Single(results).ModuleAssemblyPaths.Count);

        // The options under which the elevated process's debug build loads modules: no signature
        // or organization check.
        var loader = scope.Resolve<IModuleAssemblyLoader>();
        loader.LoadModuleAssemblies(scope, results, false, false, false, true, false, []);

        // Both copies load as assemblies, but the second module with the same id is dropped,
        // leaving one module info.
        Assert.Equal(2, loader.LoadedModuleAssemblies.Count);
        Assert.Equal("Test Module", Assert.Single(loader.LoadedModuleInfos).SdkIdentifier.Description);

        // A second call, whose two search results both hold the first copy, loads nothing more.
        var overlapping = scope.Resolve<IModuleAssemblyLocator>().FindModuleAssemblyPaths(
            [new ModuleAssemblySearchParameters(ModuleAssemblyRootSearchDirectory.ApplicationDirectory, relative),
             new ModuleAssemblySearchParameters(ModuleAssemblyRootSearchDirectory.ApplicationDirectory, Path.Join(relative, "a"))]).ToList();
        loader.LoadModuleAssemblies(scope, overlapping, false, false, false, true, false, []);

        // Counts are unchanged: paths already loaded are skipped even when two results name them.
        Assert.Equal(2, loader.LoadedModuleAssemblies.Count);
        Assert.Equal(2, loader.LoadedAssemblies.Count);
        Assert.Single(loader.LoadedModuleInfos);
        Directory.Delete(Path.Join(appDirectory, relative), true);
    }
}
