using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public interface ICustomModuleAssemblyLocator
    {
    }

    public sealed class CustomModuleAssemblyLocator : ICustomModuleAssemblyLocator
    {
    }

    /// <summary>
    /// Finds the module assemblies of this product, each path once.
    /// </summary>
    public interface IDeduplicatedModuleAssemblyLocator
    {
        IEnumerable<IModuleAssemblySearchResults> FindModuleAssemblyPaths();
    }

    /// <summary>
    /// Searches the application directory and the product's install directory; a module assembly
    /// found under both (the usual case when the application runs from its install directory) is
    /// returned only in the first result.
    /// </summary>
    public sealed class DeduplicatedModuleAssemblyLocator : IDeduplicatedModuleAssemblyLocator
    {
        private readonly IModuleAssemblyLocator _moduleAssemblyLocator;

        public DeduplicatedModuleAssemblyLocator(IModuleAssemblyLocator moduleAssemblyLocator)
        {
            _moduleAssemblyLocator = moduleAssemblyLocator;
        }

        public IEnumerable<IModuleAssemblySearchResults> FindModuleAssemblyPaths()
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            return _moduleAssemblyLocator.FindModuleAssemblyPaths(
                    new ModuleAssemblySearchParameters(ModuleAssemblyRootSearchDirectory.ApplicationDirectory),
                    new ModuleAssemblySearchParameters(ModuleAssemblyRootSearchDirectory.ProgramFiles, Path.Combine("IXVEVO", "SecurityDashboard")))
                .Select(x => new SearchResults(x, x.ModuleAssemblyPaths.Where(p => seen.Add(Path.GetFullPath(p))).ToArray()))
                .ToArray();
        }

        private sealed class SearchResults : IModuleAssemblySearchResults
        {
            public SearchResults(IModuleAssemblySearchResults found, IReadOnlyCollection<string> paths)
            {
                ModuleAssemblyRootSearchDirectory = found.ModuleAssemblyRootSearchDirectory;
                SearchPattern = found.SearchPattern;
                ModuleAssemblyPaths = paths;
            }

            public string ModuleAssemblyRootSearchDirectory { get; }

            public string SearchPattern { get; }

            public IReadOnlyCollection<string> ModuleAssemblyPaths { get; }
        }
    }
}
