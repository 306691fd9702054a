/*
 * Extends the SDK's module assembly loader so the host can report two lists after loading. One
 * holds assemblies that reference a newer SDK than the host's; the other holds module assemblies
 * none of whose modules stayed loaded. Each run of LoadModuleAssemblies replaces both lists.
 * AddUnloadedAssembly therefore adds to whatever list the last load built. The two small
 * interfaces let other services read the lists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Services.DigitalSignature;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public interface IUnsupportedAssemblies
    {
        IEnumerable<UnsupportedAssemblyInfo> UnsupportedAssemblies { get; }
    }

    public interface IUnloadedAssemblies
    {
        IEnumerable<UnloadedAssemblyInfo> UnloadedAssemblies { get; }
    }

    /// <summary>
    /// The SDK's module assembly loader, which also reports the loaded assemblies that were built
    /// against a newer SDK than the host's (unsupported) and those none of whose modules could be
    /// kept (unloaded).
    /// </summary>
    public sealed class HostModuleAssemblyLoader : ModuleAssemblyLoader, IModuleAssemblyLoader, IUnsupportedAssemblies, IUnloadedAssemblies
    {
        /// <summary>
        /// Name and version of the SDK assembly the host runs with; each loaded assembly's
        /// reference is compared against this.
        /// </summary>
        private static readonly AssemblyName SdkAssemblyName = typeof(IModuleAssemblyLoader).Assembly.GetName();

        public HostModuleAssemblyLoader(IDigitalSignatureService digitalSignatureService, IHostLogger hostLogger)
            : base(digitalSignatureService, hostLogger)
        {
        }

        public IEnumerable<UnsupportedAssemblyInfo> UnsupportedAssemblies { get; private set; } = [];

        public IEnumerable<UnloadedAssemblyInfo> UnloadedAssemblies { get; private set; } = [];

        /// <summary>
        /// Hides the base method rather than overriding it. A call through a
        /// ModuleAssemblyLoader-typed reference runs only the base load and leaves both lists
        /// unchanged.
        /// </summary>
        public new void LoadModuleAssemblies(ILifetimeScope lifetimeScope, IEnumerable<IModuleAssemblySearchResults> searchResults, bool verifyDigitalSignature = true, bool verifySupportedOrganizationName = true, bool enableSignatureTimestampChecks = true, bool enableNetworkRevocationChecks = true, bool moduleAssemblyIsDownloadedFromInternet = false, IEnumerable<X509Certificate2>? signingCertificatePublicKeys = null)
        {
            base.LoadModuleAssemblies(lifetimeScope, searchResults, verifyDigitalSignature, verifySupportedOrganizationName, enableSignatureTimestampChecks, enableNetworkRevocationChecks, moduleAssemblyIsDownloadedFromInternet, signingCertificatePublicKeys);

            // Example: with the host's SDK at 2.1, an assembly referencing it at 2.2 is listed. A
            // reference at 2.1 or lower is not listed.
            UnsupportedAssemblies = LoadedAssemblies
                .Where(x => x.GetReferencedAssemblies().Any(r => r.Name == SdkAssemblyName.Name && r.Version > SdkAssemblyName.Version))
                .Select(x => new UnsupportedAssemblyInfo(x) { Reason = UnsupportedAssemblyInfo.UnsupportedReason.UnsupportedSDKVersion })
                .ToArray();

            // Captures the kept modules once. Because Any is false on an empty list, a module
            // assembly with no ModuleInfos is also listed as unloaded.
            var keptModuleInfos = LoadedModuleInfos;
            UnloadedAssemblies = LoadedModuleAssemblies
                .Where(x => !x.ModuleInfos.Any(keptModuleInfos.Contains))
                .Select(x => new UnloadedAssemblyInfo(x.GetType().Assembly))
                .ToArray();
        }

        /// <summary>
        /// Records a module assembly whose modules were dropped after loading, because their scope
        /// could not be built or they could not start.
        /// </summary>
        public void AddUnloadedAssembly(IModuleAssembly moduleAssembly)
        {
            // Builds a new array, so a reader holding the earlier sequence keeps the old contents.
            UnloadedAssemblies = UnloadedAssemblies.Append(new UnloadedAssemblyInfo(moduleAssembly.GetType().Assembly)).ToArray();
        }
    }
}
