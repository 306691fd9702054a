using System;
using System.Collections.Generic;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;

/// <summary>
/// Contains the results of a module assembly search.
/// </summary>
public interface IModuleAssemblySearchResults
{
    /// <summary>
    /// Search context.
    /// </summary>
    String ModuleAssemblyRootSearchDirectory { get; }

    /// <summary>
    /// Search context.
    /// </summary>
    String SearchPattern { get; }

    /// <summary>
    /// Paths to module assemblies matching the find context.
    /// </summary>
    IReadOnlyCollection<String> ModuleAssemblyPaths { get; }
}
