namespace IXVEVO.SecurityDashboard.Sdk.Modules;

/// <summary>
/// The operational state a module reports. The host reads it in two vocabularies:
/// Active/Inactive (health and notification services) and Running/Faulted/Enabled/Present/
/// Initialised (home cards, about lists, logging settings). Names of the same meaning share a
/// value, so a module that reports either spelling is seen alike by every reader.
/// </summary>
public enum ModuleState
{
    /// <summary>The module is not operating; its health and notifications are dropped.</summary>
    Inactive = 0,
    /// <summary>The module stopped through a fault; its home card is removed.</summary>
    Faulted = Inactive,

    /// <summary>The module is up and operating.</summary>
    Active = 1,
    Running = Active,
    Enabled = Active,
    Present = Active,
    Initialised = Active,

    /// <summary>The module was replaced by another instance; settings pages are rebuilt.</summary>
    Swapped = 2,
    /// <summary>The module was unloaded; settings pages are rebuilt.</summary>
    Unloaded = 3,
}
