using System;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;

/// <summary>
/// Parameters used to determine which directories should be searched for module assemblies.
/// </summary>
public class ModuleAssemblySearchParameters
{
    /// <summary>
    /// Initializes a new instance of the <see cref="ModuleAssemblySearchParameters" /> class.
    /// </summary>
    /// <param name="rootSearchDirectory">
    /// <see cref="ModuleAssemblyRootSearchDirectory" />
    /// </param>
    /// <param name="relativeDirectory">
    /// Relative directory that will be resolved using the specified <paramref name="rootSearchDirectory" />.
    /// </param>
    public ModuleAssemblySearchParameters(ModuleAssemblyRootSearchDirectory rootSearchDirectory, String? relativeDirectory = null)
    {
        RootSearchDirectory = rootSearchDirectory;
        RelativeDirectory = relativeDirectory;
    }

    /// <summary>
    /// Search parameter.
    /// </summary>
    public ModuleAssemblyRootSearchDirectory RootSearchDirectory { get; }

    /// <summary>
    /// Search parameter.
    /// </summary>
    public String? RelativeDirectory { get; }
}
