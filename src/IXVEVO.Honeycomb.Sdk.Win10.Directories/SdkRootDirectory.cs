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
      // The settings' shared root and the elevated process's root are the machine-wide folder;
      // the host's bootstrap logs go to the user's local folder.
    , SharedData = CommonApplicationData
    , Symendpoint = CommonApplicationData
    , Host = LocalApplicationData
}
