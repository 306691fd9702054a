using IXVEVO.Honeycomb.Sdk.Win10.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Modules;

/// <summary>A module whose health and status text the host shows on its card.</summary>
public interface IStatusModule : IModule
{
    ApplicationHealth ModuleHealth { get; set; }

    string Status { get; set; }

    string Message { get; set; }

    string HelpInfo { get; set; }

    bool ShowColorBar { get; set; }
}
