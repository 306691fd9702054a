using IXVEVO.Honeycomb.Sdk.Win10.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Modules;

/// <summary>A module that reports an operational state.</summary>
public interface IStateModule : IModule
{
    ModuleState State { get; set; }
}
