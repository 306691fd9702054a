using IXVEVO.Honeycomb.Sdk.Win10.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Modules;

/// <summary>A module that the host shows with a title, description and card image.</summary>
public interface IConfigurableModule : IModule
{
    string Title { get; }

    string Description { get; }

    Stream CardStream { get; }
}
