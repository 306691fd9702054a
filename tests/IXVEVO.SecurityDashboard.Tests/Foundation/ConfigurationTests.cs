/*
 * Loads a settings class through the configuration manager as the container registers it, after
 * optionally writing its JSON into the host's config directory under a file named from the
 * component's identifier. Load writes that file before it asks the manager, so each call reads its
 * own fresh file. The facts check that enum values given by name are read, that a missing file
 * gives FileNotFoundException and that unparsable text gives JsonException.
 */
using System.Text.Json;
using IXVEVO.Honeycomb.Sdk.Win10.Configuration;
using IXVEVO.Honeycomb.Sdk.Win10.Directories;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Sdk.Configuration;
using Serilog.Events;
using Xunit;

namespace IXVEVO.SecurityDashboard.Tests.Foundation;

public class ConfigurationTests
{
    public class Settings : ILoggerSettings
    {
        public bool LoggingEnabled { get; set; }
        public LogEventLevel MinimumLogLevel { get; set; } = LogEventLevel.Information;
        public LogDestination LogDestination { get; set; } = LogDestination.LogFile;
        public LogFormat LogFormat { get; set; } = LogFormat.Text;
    }

    private static Task<Settings> Load(string? json)
    {
        // Reading Root runs TempHome's initializer, which must happen before the resolver below
        // reads the data folder.
        _ = TempHome.Root;
        var resolver = new SdkDirectoryResolver();
        ISdkDirectories directories = resolver.ResolveSdkDirectories(SdkRootDirectory.Host);
        // A fresh Guid per call gives each call its own file name, so facts cannot see one
        // another's files.
        var sdkIdentifier = new SdkIdentifier(Guid.NewGuid(), SdkSystem.ClientSecurityManager, "Elevated");
        // A null argument writes nothing, which is how the missing-file case is produced.
        if (json is not null)
        {
            Directory.CreateDirectory(directories.ConfigDirectory);
            File.WriteAllText(Path.Join(directories.ConfigDirectory, resolver.GetSdkIdentifierPathFragment(sdkIdentifier) + ".json"), json);
        }

        return new ContainerBuilderWithConfiguration().Manager.LoadConfigurationAsync<Settings>(directories, sdkIdentifier, CancellationToken.None);
    }

    // The manager as the programs get it: registered by RegisterConfigurationComponents.
    private sealed class ContainerBuilderWithConfiguration
    {
        public ISdkConfigurationManager Manager { get; } = Autofac.ResolutionExtensions.Resolve<ISdkConfigurationManager>(
            new Autofac.ContainerBuilder().RegisterConfigurationComponents().RegisterDirectoriesComponents().Build());
    }

    [Fact]
    public async Task SettingsLoadFromTheComponentsJsonFile()
    {
        Settings settings = await Load("""{"LoggingEnabled":true,"MinimumLogLevel":"Debug","LogDestination":"Stdout","LogFormat":"Compact"}""");

        Assert.True(settings.LoggingEnabled);
        Assert.Equal(LogEventLevel.Debug, settings.MinimumLogLevel);
        Assert.Equal(LogDestination.Stdout, settings.LogDestination);
        Assert.Equal(LogFormat.Compact, settings.LogFormat);
    }

    [Fact]
    public async Task MissingOrMalformedFileThrows()
    {
        await Assert.ThrowsAsync<FileNotFoundException>(() => Load(null));
        await Assert.ThrowsAsync<JsonException>(() => Load("{ not json"));
    }
}
