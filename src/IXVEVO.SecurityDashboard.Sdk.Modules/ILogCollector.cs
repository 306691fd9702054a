using IXVEVO.Honeycomb.Sdk.Win10.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Modules;

/// <summary>Marks a module that contributes logs to reports; its presence enables the report sections.</summary>
public interface ILogCollector : IModule
{
}
