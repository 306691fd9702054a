using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.SecurityDashboard.Sdk.Services;

/// <summary>Lets a module report changes to its logging switch to the host's settings page.</summary>
public interface IModuleLoggingStatus
{
    void UpdateLoggingEnabledStatus(SdkIdentifier sdkIdentifier, bool isEnabled);

    /// <summary>An unlocked switch can be changed by the user.</summary>
    void UpdateLoggingUnlockedStatus(SdkIdentifier sdkIdentifier, bool isUnlocked);
}
