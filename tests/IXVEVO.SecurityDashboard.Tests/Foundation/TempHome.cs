namespace IXVEVO.SecurityDashboard.Tests.Foundation;

/// <summary>
/// Points the user's local data folder (XDG_DATA_HOME, read by .NET's special folders on Linux),
/// and so SdkRootDirectory.Host, at a temporary folder.
/// </summary>
internal static class TempHome
{
    public static readonly string Root = Init();

    private static string Init()
    {
        string root = Directory.CreateTempSubdirectory("foundation-tests").FullName;
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
        return root;
    }
}
