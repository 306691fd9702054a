using IXVEVO.Honeycomb.Sdk.Win10.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Modules;

/// <summary>Marks a module that has user interface and is listed in the about pages.</summary>
public interface IUiModule : IModule
{
}
