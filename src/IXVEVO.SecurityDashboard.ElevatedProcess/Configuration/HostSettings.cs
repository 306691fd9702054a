/*
 * Holds the host's logging options, read from JSON configuration, and exposes them through the
 * logger, preprocessor and host settings interfaces. LoadAsync resolves the SDK directories under
 * the Symendpoint root and asks the SDK configuration manager for the configuration that belongs
 * to Program.SdkIdentifier.
 */
using System.Text.Json.Serialization;
using IXVEVO.Honeycomb.Sdk.Win10.Configuration;
using IXVEVO.Honeycomb.Sdk.Win10.Directories;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Sdk.Configuration;
using Serilog.Events;

namespace IXVEVO.SecurityDashboard.ElevatedProcess.Configuration;

public class HostSettings : ILoggerSettings, IPreprocessorSettings, IHostSettings
{
    public bool LoggingEnabled { get; set; }
    public LogEventLevel MinimumLogLevel { get; set; } = LogEventLevel.Information;
    public LogDestination LogDestination { get; set; } = LogDestination.LogFile;
    public LogFormat LogFormat { get; set; } = LogFormat.Text;
    /// <summary>
    /// Get-only with an initializer, so every instance reports BuildType.All.
    /// </summary>
    public BuildType BuildType { get; } = BuildType.All;

    /// <summary>
    /// This and the next three JsonIgnore properties are left out of JSON, and nothing in this
    /// class assigns them.
    /// </summary>
    [JsonIgnore] public EmulatorSettings EmulatorSettings { get; }

    [JsonIgnore] public SecuritySettings SecuritySettings { get; }

    [JsonIgnore] public bool LoadUnsupportedModules { get; }

    [JsonIgnore] public bool LoadUnprotectedModules { get; }

    /// <summary>
    /// Read from the static identifier on each access, so every instance returns the same value.
    /// </summary>
    [JsonIgnore] public SdkIdentifier SdkIdentifier => Program.SdkIdentifier;

    public static async Task<HostSettings> LoadAsync(
        ISdkConfigurationManager sdkConfigurationManager,
        ISdkDirectoryResolver sdkDirectoryResolver,
        CancellationToken cancellationToken = default)
    {
        var sdkDirectories = sdkDirectoryResolver.ResolveSdkDirectories(SdkRootDirectory.Symendpoint);
        return await sdkConfigurationManager.LoadConfigurationAsync<HostSettings>(
            sdkDirectories, Program.SdkIdentifier,
            cancellationToken
        );
    }
}
