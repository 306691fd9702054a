/*
 * Maps a root folder choice to a Windows special folder and builds data, config and logs paths
 * under an IXVEVO\honeycomb-sdk subfolder. The returned SdkDirectories object keeps the resolver
 * and calls back into GetSdkIdentifierPathFragment whenever a data folder is requested. Only path
 * strings are computed here; no folder is created.
 */
using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.Honeycomb.Sdk.Win10.Directories;

public class SdkDirectoryResolver: ISdkDirectoryResolver
{
    public ISdkDirectories ResolveSdkDirectories(SdkRootDirectory rootDirectory)
    {
        string? specialFolderPath;
        // Alias members such as Host or SharedData share values with these three members, so they
        // land in the matching cases.
        switch (rootDirectory)
        {
            case SdkRootDirectory.CommonApplicationData:
                specialFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                break;
            case SdkRootDirectory.LocalApplicationData:
                specialFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                break;
            case SdkRootDirectory.RoamingApplicationData:
                specialFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                break;
            default:
                // Any other value, such as an integer cast to the enum, goes to the helper; the
                // null assignment keeps every path through the switch assigning the variable.
                ExceptionHelper.ThrowArgumentOutOfRangeException(nameof(rootDirectory), rootDirectory);
                specialFolderPath = null;
                break;
        }

        // With a machine-wide root of C:\ProgramData, data ends up under
        // C:\ProgramData\IXVEVO\honeycomb-sdk\data.
        string sdkRootDirectory = Path.Join(specialFolderPath, "IXVEVO", "honeycomb-sdk");

        string dataDirectory = Path.Join(sdkRootDirectory, "data");
        string configDirectory = Path.Join(sdkRootDirectory, "config");
        string logsDirectory = Path.Join(sdkRootDirectory, "logs");

        return new SdkDirectories(this, dataDirectory, configDirectory, logsDirectory);
    }

    /// <summary>
    /// Yields "&lt;system&gt;.&lt;description&gt;.&lt;id&gt;", with Id written using the D format
    /// specifier; identifiers that agree on all three parts share one data folder.
    /// </summary>
    public string GetSdkIdentifierPathFragment(SdkIdentifier sdkIdentifier) => $"{sdkIdentifier.SystemAsPathComponent()}.{sdkIdentifier.DescriptionAsPathComponent()}.{sdkIdentifier.Id:D}";

    private class SdkDirectories(
        ISdkDirectoryResolver    sdkDirectoryResolver,
        string                   dataDirectory,
        string                   configDirectory,
        string                   logsDirectory
    ) : ISdkDirectories
    {
        private readonly string                _dataDirectory       = dataDirectory;
        private readonly ISdkDirectoryResolver _sdkDirectoryResolver = sdkDirectoryResolver;

        public string ConfigDirectory { get; } = configDirectory;
        public string LogsDirectory   { get; } = logsDirectory;

        /// <summary>
        /// Builds the fragment again on each call, giving &lt;data&gt;\&lt;fragment&gt; with
        /// nothing cached.
        /// </summary>
        public string ResolveDataDirectory(SdkIdentifier sdkIdentifier) => Path.Join(_dataDirectory, _sdkDirectoryResolver.GetSdkIdentifierPathFragment(sdkIdentifier));
    }
}
