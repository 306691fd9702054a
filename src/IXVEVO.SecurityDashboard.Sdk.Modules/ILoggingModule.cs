using IXVEVO.Honeycomb.Sdk.Win10.Modules;

namespace IXVEVO.SecurityDashboard.Sdk.Modules;

/// <summary>A module whose logging the user can switch on and off in the settings.</summary>
public interface ILoggingModule : IModule
{
    string LoggingName { get; }

    bool IsLoggingEnabled { get; set; }

    bool IsLoggingUnlocked { get; }
}
