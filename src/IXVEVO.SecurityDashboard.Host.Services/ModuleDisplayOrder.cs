using System.Collections.Generic;
using System.Linq;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Sdk.Modules;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    /// <summary>
    /// The order in which modules are shown.
    /// </summary>
    public interface IModuleDisplayOrder
    {
        /// <summary>
        /// The module's place in the order; uint.MaxValue for a module that has none.
        /// </summary>
        uint GetDisplayOrderRank(SdkIdentifier sdkIdentifier);

        void RefreshModuleOrderList();
    }

    /// <summary>
    /// Orders the loaded modules by their preferred display rank (modules without one last), then by
    /// description.
    /// </summary>
    public sealed class ModuleDisplayOrder : IModuleDisplayOrder
    {
        private readonly IModuleLoader _moduleLoader;
        private Dictionary<System.Guid, uint> _ranks = new();

        public ModuleDisplayOrder(IModuleLoader moduleLoader)
        {
            _moduleLoader = moduleLoader;
        }

        public uint GetDisplayOrderRank(SdkIdentifier sdkIdentifier)
        {
            return _ranks.TryGetValue(sdkIdentifier.Id, out var rank) ? rank : uint.MaxValue;
        }

        public void RefreshModuleOrderList()
        {
            _ranks = _moduleLoader.GetLoadedModules()
                .OrderBy(x => x is IHavePreferredDisplayRank ranked ? ranked.PreferredDisplayRank : uint.MaxValue)
                .ThenBy(x => x.SdkIdentifier.Description)
                .Select((module, index) => (module.SdkIdentifier.Id, Rank: (uint)index))
                .ToDictionary(x => x.Id, x => x.Rank);
        }
    }
}
