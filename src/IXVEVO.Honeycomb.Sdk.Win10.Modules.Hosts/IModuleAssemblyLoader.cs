using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Autofac;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;

/// <summary>
/// Locates and loads module assemblies.
/// </summary>
public interface IModuleAssemblyLoader
{
    /// <summary>
    /// Loaded assemblies.
    /// </summary>
    IReadOnlyCollection<Assembly> LoadedAssemblies { get; }

    /// <summary>
    /// Loaded module assemblies.
    /// </summary>
    IReadOnlyCollection<IModuleAssembly> LoadedModuleAssemblies { get; }

    /// <summary>
    /// Loaded module infos.
    /// </summary>
    IReadOnlyCollection<IModuleInfo> LoadedModuleInfos { get; }

    /// <summary>
    /// Loads the specified module assemblies.
    /// </summary>
    /// <param name="lifetimeScope">
    /// <see cref="ILifetimeScope"/> where the <see cref="IModuleAssembly"/> factories should be resolved.
    /// </param>
    /// <param name="searchResults">
    /// <see cref="IModuleAssemblySearchResults"/> containing module assemblies that are to be loaded.
    /// </param>
    /// <param name="verifyDigitalSignature">
    /// True if module assembly digital signatures should be verified, false otherwise.
    /// </param>
    /// <param name="verifySupportedOrganizationName">
    /// True if module assemblies should have their digital signature organization name verified to determine if it's a supported organization, false otherwise.
    /// </param>
    /// <param name="enableSignatureTimestampChecks">
    /// True if signature timestamp checks should be performed when validating module assemblies, false otherwise.
    /// </param>
    /// <param name="enableNetworkRevocationChecks">
    /// True if network revocation checks should be performed when validating module assemblies, false otherwise.
    /// </param>
    /// <param name="moduleAssemblyIsDownloadedFromInternet">
    /// True if module assemblies are downloaded from the internet, false otherwise.
    /// </param>
    /// <param name="signingCertificatePublicKeys">
    /// <see cref="X509Certificate2" /> instances with public keys that should be used to verify module assemblies are signed properly.
    /// </param>
    void LoadModuleAssemblies(ILifetimeScope lifetimeScope, IEnumerable<IModuleAssemblySearchResults> searchResults, Boolean verifyDigitalSignature = true, Boolean verifySupportedOrganizationName = true, Boolean enableSignatureTimestampChecks = true, Boolean enableNetworkRevocationChecks = true, Boolean moduleAssemblyIsDownloadedFromInternet = false, IEnumerable<X509Certificate2>? signingCertificatePublicKeys = null);
}
