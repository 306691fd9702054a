namespace IXVEVO.Honeycomb.Sdk.Win10.Directories;

/// <summary>
/// Each value selects a root special folder; any other value is passed to the out-of-range
/// exception helper.
/// </summary>
public enum SdkRootDirectory
{
      CommonApplicationData
    , LocalApplicationData
    , RoamingApplicationData
}
