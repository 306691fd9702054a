using System.Collections.Generic;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;

/// <summary>
/// Locates module assemblies.
/// </summary>
/// <remarks>
/// Does not provide a way to discover a module when it is loaded by a parent module, nor does it allow the parent module to unload a module.
/// This is by design.
/// In the future, this feature could be added, but it will require a great deal of additional engineering and testing that will not be done now.
/// The code in <see cref="ModuleAssemblyLoadContext" /> and <see cref="ModuleAssemblyLoader" /> used for loading module assemblies would need to be duplicated for loading assemblies from parents.
/// This is unnecessarily complicated at this point in time, and an extensive engineering study would need to be done to determine feasibility.
/// Right now three is not a clear use case for loading child modules, which, in turn, can have other child modules from the host process.
/// Related news: https://devblogs.microsoft.com/dotnet/announcing-the-dotnet-isolated-plugin-sample/
/// </remarks>
public interface IModuleAssemblyLocator
{
    /// <summary>
    /// Finds module assembly paths that match the specified search criteria.
    /// </summary>
    /// <param name="searchParameters">
    /// One <see cref="ModuleAssemblySearchParameters" /> instance, or several of them.
    /// </param>
    /// <returns>
    /// <see cref="IModuleAssemblySearchResults" />.
    /// </returns>
    IEnumerable<IModuleAssemblySearchResults> FindModuleAssemblyPaths(IEnumerable<ModuleAssemblySearchParameters> searchParameters);

    /// <inheritdoc cref="FindModuleAssemblyPaths(IEnumerable{ModuleAssemblySearchParameters})" />
    public IEnumerable<IModuleAssemblySearchResults> FindModuleAssemblyPaths(params ModuleAssemblySearchParameters[] searchParameters)
    {
        // The cast forces the IEnumerable overload; without it, the call would bind back to this
        // params method and recurse.
        return FindModuleAssemblyPaths((IEnumerable<ModuleAssemblySearchParameters>)searchParameters);
    }
}
