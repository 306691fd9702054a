using System.Text.Json;
using System.Text.Json.Serialization;
using IXVEVO.Honeycomb.Sdk.Win10.Directories;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;

namespace IXVEVO.Honeycomb.Sdk.Win10.Configuration;

/// <summary>
/// A component's settings file is "{system}.{description}.{id}.json" in the config directory.
/// Enum values may be written by name or by number.
/// </summary>
public class SdkConfigurationManager(ISdkDirectoryResolver sdkDirectoryResolver) : ISdkConfigurationManager
{
    private static readonly JsonSerializerOptions SerializerOptions = new()
    {
        Converters = { new JsonStringEnumConverter() }
    };

    public async Task<T> LoadConfigurationAsync<T>(ISdkDirectories sdkDirectories, SdkIdentifier sdkIdentifier, CancellationToken cancellationToken)
    {
        string path = Path.Join(sdkDirectories.ConfigDirectory, sdkDirectoryResolver.GetSdkIdentifierPathFragment(sdkIdentifier) + ".json");

        await using FileStream stream = File.OpenRead(path);

        return await JsonSerializer.DeserializeAsync<T>(stream, SerializerOptions, cancellationToken)
               ?? throw new JsonException($"Configuration file \"{path}\" holds no settings.");
    }
}
