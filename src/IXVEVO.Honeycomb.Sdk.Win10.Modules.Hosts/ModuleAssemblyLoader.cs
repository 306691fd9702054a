/*
 * Validates and loads module assemblies found by a search, and keeps what was loaded for the life
 * of the loader. For each path, LoadModuleAssemblies runs up to three signature checks through the
 * digital signature service and loads the file into its own ModuleAssemblyLoadContext. It then
 * reads HoneycombSdkModuleAssemblyAttribute to find the IModuleAssembly type, creates that type
 * through the given lifetime scope, and keeps the module infos whose SDK identifier ID is not
 * already taken. A failing step logs and moves on to the next path, so one bad file does not stop
 * the rest. The stores behind the Loaded* properties are filled only after a path passes every
 * step, and the properties return fresh immutable copies.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Logging.Hosts;
using IXVEVO.Honeycomb.Sdk.Win10.Services.DigitalSignature;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;

/// <summary>
/// <see cref="IModuleAssemblyLoader"/> implementation.
/// </summary>
public class ModuleAssemblyLoader : IModuleAssemblyLoader
{
    /// <summary>
    /// Called for every path to run the signature, organization and public key checks.
    /// </summary>
    private readonly IDigitalSignatureService _digitalSignatureService;
    private readonly IHostLogger _hostLogger;
    /// <summary>
    /// Holds each Assembly that passed all steps, so the same instance cannot be listed twice.
    /// </summary>
    private readonly HashSet<Assembly> _loadedAssemblies = [];
    /// <summary>
    /// Holds the created IModuleAssembly instances, one for each path that passed all steps.
    /// </summary>
    private readonly HashSet<IModuleAssembly> _loadedModuleAssemblies = [];
    /// <summary>
    /// Keyed by module assembly path, so a path already loaded is skipped when it is met again; the
    /// load context is kept here so it stays reachable while its modules are in use.
    /// </summary>
    private readonly Dictionary<String, (ModuleAssemblyLoadContext, IReadOnlyCollection<IModuleInfo>)> _loadedModuleInfosByPath = [];

    /// <summary>
    /// Initializes a new instance of the <see cref="ModuleAssemblyLoader"/> class.
    /// </summary>
    /// <param name="digitalSignatureService">
    /// <see cref="IDigitalSignatureService"/> instance.
    /// </param>
    /// <param name="hostLogger">
    /// <see cref="IHostLogger"/> instance.
    /// </param>
    public ModuleAssemblyLoader(IDigitalSignatureService digitalSignatureService, IHostLogger hostLogger)
    {
        _hostLogger = hostLogger;
        _digitalSignatureService = digitalSignatureService;
    }

    /// <inheritdoc />
    public IReadOnlyCollection<Assembly> LoadedAssemblies => _loadedAssemblies.ToImmutableArray();

    /// <inheritdoc />
    public IReadOnlyCollection<IModuleAssembly> LoadedModuleAssemblies => _loadedModuleAssemblies.ToImmutableArray();

    /// <inheritdoc />
    public IReadOnlyCollection<IModuleInfo> LoadedModuleInfos => _loadedModuleInfosByPath.SelectMany(a => a.Value.Item2).ToImmutableArray();

    /// <inheritdoc />
    public void LoadModuleAssemblies(
        ILifetimeScope lifetimeScope,
        IEnumerable<IModuleAssemblySearchResults> searchResults,
        Boolean verifyDigitalSignature = true,
        Boolean verifySupportedOrganizationName = true,
        Boolean enableSignatureTimestampChecks = true,
        Boolean enableNetworkRevocationChecks = true,
        Boolean moduleAssemblyIsDownloadedFromInternet = false,
        IEnumerable<X509Certificate2>? signingCertificatePublicKeys = null)
    {
        // Materialized once so the null check, Any, the thumbprint projection and the service call
        // do not each enumerate the caller's sequence again for every path.
        signingCertificatePublicKeys = signingCertificatePublicKeys?.ToImmutableArray();

        // Paths are handled in the order they are given, and that order decides which module keeps
        // an SDK identifier ID when two assemblies declare the same one.
        foreach (IModuleAssemblySearchResults moduleAssemblySearchResults in searchResults)
        {
            foreach (String moduleAssemblyPath in moduleAssemblySearchResults.ModuleAssemblyPaths)
            {
                // The same path can come from two search results or from an earlier call.
                if (_loadedModuleInfosByPath.ContainsKey(moduleAssemblyPath))
                {
                    continue;
                }

                // The checks run in a fixed order: signature, then organization, then public key.
                // A path that fails one is never loaded and is not added to the path map, so a
                // later call checks it again.
                if (verifyDigitalSignature)
                {
                    _hostLogger.Debug("Verifying digital signature for module assembly {Path}", moduleAssemblyPath);

                    (VerifyPeBinaryDigitalSignatureResult result, Int32? hr) = _digitalSignatureService.VerifyPeBinaryDigitalSignature(
                        moduleAssemblyPath,
                        enableSignatureTimestampChecks,
                        enableNetworkRevocationChecks,
                        moduleAssemblyIsDownloadedFromInternet);

                    // Any result other than Valid rejects the path. The HRESULT is logged as eight
                    // hex digits, so an hr of 255 appears as 0x000000FF and a missing hr as
                    // "unknown".
                    if (result != VerifyPeBinaryDigitalSignatureResult.Valid)
                    {
                        _hostLogger.Warning(
                            "Module assembly {Path} does not have a valid digital signature (result: {Result}; HRESULT: {HResult})",
                            moduleAssemblyPath,
                            result,
                            hr.HasValue ? $"0x{hr:X8}" : "unknown");
                        continue;
                    }

                    _hostLogger.Information("Module assembly {Path} has a valid digital signature", moduleAssemblyPath);
                }
                else
                {
                    // When the check is turned off, only a warning is logged and loading
                    // continues.
                    _hostLogger.Warning("Digital signature verification skipped for module assembly {Path}", moduleAssemblyPath);
                }

                if (verifySupportedOrganizationName)
                {
                    _hostLogger.Debug("Verifying that module assembly {Path} is signed by a supported organization", moduleAssemblyPath);

                    // Only the path is passed, so which organizations count as supported is
                    // decided inside the service.
                    if (_digitalSignatureService.VerifyPeBinaryIsSignedBySupportedOrganization(moduleAssemblyPath) != VerifyPeBinaryIsSignedBySupportedOrganizationResult.Valid)
                    {
                        _hostLogger.Warning("Module assembly {Path} was not signed by a supported organization", moduleAssemblyPath);
                        continue;
                    }

                    _hostLogger.Information("Module assembly {Path} was signed by a supported organization", moduleAssemblyPath);
                }
                else
                {
                    _hostLogger.Warning("Digital signature supported organization verification skipped for module assembly {Path}", moduleAssemblyPath);
                }

                // This check runs only when at least one certificate was given; a null or empty
                // collection skips it with a warning.
                if (signingCertificatePublicKeys is not null && signingCertificatePublicKeys.Any())
                {
                    // The thumbprints are used only in log messages; the certificates themselves
                    // are what the service compares.
                    IEnumerable<String> signingCertificatePublicKeyThumbprints = signingCertificatePublicKeys.Select(a => a.Thumbprint).ToImmutableArray();

                    _hostLogger.Debug(
                        "Verifying that module assembly {Path} has a digital signature public key matching one of the following thumbprints: {Thumbprints}",
                        moduleAssemblyPath,
                        signingCertificatePublicKeyThumbprints);

                    (VerifyPeBinaryPublicKeyResult result, String? thumbprint) = _digitalSignatureService.VerifyPeBinaryPublicKey(
                        moduleAssemblyPath,
                        signingCertificatePublicKeys);

                    // When the result is Valid, the returned thumbprint identifies which of the
                    // given certificates matched, and it is logged below.
                    if (result != VerifyPeBinaryPublicKeyResult.Valid)
                    {
                        _hostLogger.Warning(
                            "Module assembly {Path} does not have a digital signature public key matching matching one of the following thumbprints: {Thumbprints}",
                            moduleAssemblyPath,
                            signingCertificatePublicKeyThumbprints);
                        continue;
                    }

                    _hostLogger.Information(
                        "Module assembly {Path} has a digital signature public key matching thumbprint {Thumbprint}",
                        moduleAssemblyPath,
                        thumbprint);
                }
                else
                {
                    _hostLogger.Warning("Digital signature public key verification skipped for module assembly {Path}", moduleAssemblyPath);
                }

                Assembly moduleAssemblyInstance;
                ModuleAssemblyLoadContext moduleAssemblyLoadContext;

                try
                {
                    _hostLogger.Information("Loading module assembly {Path}", moduleAssemblyPath);
                    // Each module gets a new context built from its own path, so its dependencies
                    // are resolved next to it instead of from the host's.
                    moduleAssemblyLoadContext = new ModuleAssemblyLoadContext(moduleAssemblyPath);
                    // Loading happens only after all enabled checks have passed, so a rejected
                    // file is never loaded.
                    moduleAssemblyInstance = moduleAssemblyLoadContext.LoadFromAssemblyPath(moduleAssemblyPath);
                }
                catch (Exception exception)
                {
                    _hostLogger.Error(exception, "Module assembly {Path} could not be loaded", moduleAssemblyPath);
                    continue;
                }

                HoneycombSdkModuleAssemblyAttribute? honeycombSdkModuleAssemblyAttribute;

                try
                {
                    // Any exception thrown while the attribute is read is logged, and the path is
                    // skipped.
                    honeycombSdkModuleAssemblyAttribute = moduleAssemblyInstance.GetCustomAttribute<HoneycombSdkModuleAssemblyAttribute>();
                }
                catch (Exception exception)
                {
                    _hostLogger.Error(exception, "Error while getting CustomAttributes from assembly {Path}", moduleAssemblyPath);
                    continue;
                }

                if (honeycombSdkModuleAssemblyAttribute is null)
                {
                    _hostLogger.Error("Module assembly {Path} is not marked with the required {TypeName} attribute", moduleAssemblyPath, typeof(HoneycombSdkModuleAssemblyAttribute).FullName);
                    continue;
                }

                // The declared type must implement IModuleAssembly, be public and not be abstract.
                // A nested type fails IsPublic even when it is declared public, so it is rejected
                // here as well.
                if (!honeycombSdkModuleAssemblyAttribute.ModuleAssemblyType.IsAssignableTo<IModuleAssembly>() || !honeycombSdkModuleAssemblyAttribute.ModuleAssemblyType.IsPublic || honeycombSdkModuleAssemblyAttribute.ModuleAssemblyType.IsAbstract)
                {
                    _hostLogger.Error("Module assembly {Path} references a type that does not implement {TypeName}, is not public, or is abstract", moduleAssemblyPath, typeof(IModuleAssembly).FullName);
                    continue;
                }

                _hostLogger.Debug("Creating instance of module assembly type {TypeName}", honeycombSdkModuleAssemblyAttribute.ModuleAssemblyType.FullName);
                IModuleAssembly moduleAssembly;

                try
                {
                    // Any exception thrown while the instance is created is logged, and the path
                    // is skipped with nothing recorded for it.
                    moduleAssembly = (IModuleAssembly)lifetimeScope.ResolveUnregistered(honeycombSdkModuleAssemblyAttribute.ModuleAssemblyType);
                }
                catch (Exception exception)
                {
                    _hostLogger.Error(exception, "Failed to create instance of module assembly type {TypeName}", honeycombSdkModuleAssemblyAttribute.ModuleAssemblyType.FullName);
                    continue;
                }

                // Collects the infos accepted from this assembly, and it is also searched below,
                // so two infos inside one assembly with the same ID also count as duplicates.
                HashSet<IModuleInfo> moduleAssemblyModuleInfos = [];

                foreach (IModuleInfo moduleInfo in moduleAssembly.ModuleInfos)
                {
                    // Compares by SdkIdentifier.Id against every earlier path's infos and this
                    // assembly's accepted ones. For example, if A is loaded first with ID X and B
                    // later also declares X, B's module is dropped and A keeps X, while B's other
                    // modules are still accepted.
                    var existingModuleInfo = _loadedModuleInfosByPath.Values.SelectMany(a => a.Item2).Concat(moduleAssemblyModuleInfos).FirstOrDefault(a => a.SdkIdentifier.Id == moduleInfo.SdkIdentifier.Id);

                    if (existingModuleInfo is not null)
                    {
                        _hostLogger.Warning(
                            "Module {DuplicateSdkIdentifierDescription} ({DuplicateSdkIdentifierId}) will not be available because it has the same SDK identifier ID as module {ExistingSdkIdentifierDescription} ({ExistingSdkIdentifierId}).",
                            moduleInfo.SdkIdentifier.Description,
                            moduleInfo.SdkIdentifier.Id.ToString("D"),
                            existingModuleInfo.SdkIdentifier.Description,
                            existingModuleInfo.SdkIdentifier.Id.ToString("D"));
                        continue;
                    }

                    _hostLogger.Information("Module {@SdkIdentifier} is available", moduleInfo.SdkIdentifier);
                    moduleAssemblyModuleInfos.Add(moduleInfo);
                }

                // The path is recorded even when none of its module infos were accepted.
                _hostLogger.Debug("Loaded module assembly {Path}", moduleAssemblyPath);
                _loadedAssemblies.Add(moduleAssemblyInstance);
                _loadedModuleAssemblies.Add(moduleAssembly);
                // Dictionary.Add would throw on a repeated key, but the ContainsKey check at the
                // top of the loop prevents that. Keys use the default ordinal comparer, so a path
                // spelled with different letter case counts as a new path.
                _loadedModuleInfosByPath.Add(moduleAssemblyPath, (moduleAssemblyLoadContext, moduleAssemblyModuleInfos));
            }
        }
    }
}
