using IXVEVO.Honeycomb.Sdk.Win10.Configuration;
using IXVEVO.Honeycomb.Sdk.Win10.Directories;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.SecurityDashboard.Host.Services;
using IXVEVO.SecurityDashboard.Sdk.Configuration;
using Serilog.Events;
using System;
using System.Globalization;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace IXVEVO.SecurityDashboard.Host.Configuration
{
    /// <summary>
    /// Represents the host's persistent configuration settings.
    /// </summary>
    public sealed class HostSettings : ILocalizationSettings, ILoggerSettings, IPreprocessorSettings, IHostSettings
    {
        private readonly Lazy<CultureInfo> _effectiveDefaultCulture;
        private readonly Lazy<CultureInfo> _effectiveLocalizedCulture;

        /// <summary>
        /// Constructs an HostSettings instance.
        /// </summary>
        public HostSettings()
        {
            // Deferred so the UI culture is captured at first access, not at construction or
            // deserialization, and then stays fixed for this instance.
            _effectiveDefaultCulture = new Lazy<CultureInfo>(() => CultureInfo.CurrentUICulture);
            // Culture is read on first access, so values set by the deserializer after
            // construction still count. A name unknown to GetCultureInfo throws at that access,
            // not at load. When Culture is null, this reuses the same default instance.
            _effectiveLocalizedCulture = new Lazy<CultureInfo>(() => (Culture != null)
                ? CultureInfo.GetCultureInfo(Culture)
                : _effectiveDefaultCulture.Value);
            BuildType = BuildType.Production;
        }

       
        /// <summary>
        /// The culture to be used for localized user interface elements.
        /// </summary>
        public string? Culture { get; set; }
        /// <summary>
        /// Whether or not logging is enabled.
        /// </summary>
        public bool LoggingEnabled { get; set; }
        /// <summary>
        /// The minimum level to be logged.
        /// </summary>
        public LogEventLevel MinimumLogLevel { get; set; } = LogEventLevel.Information;
        /// <summary>
        /// Where logs will be recorded.
        /// </summary>
        public LogDestination LogDestination { get; set; } = LogDestination.ProgramData;

        public LogFormat LogFormat { get; set; } = LogFormat.Text;

        /// <summary>
        /// These members are computed or fixed by the host rather than stored, so they are kept out
        /// of the persisted JSON.
        /// </summary>
        [JsonIgnore]
        public EmulatorSettings EmulatorSettings { get; }
        [JsonIgnore]
        public SecuritySettings SecuritySettings { get; }

        [JsonIgnore]
        public bool LoadUnsupportedModules { get; }

        [JsonIgnore]
        public bool LoadUnprotectedModules { get; }

        /// <summary>
        /// Set only in the constructor to Production; being get-only and ignored by JSON, a stored
        /// file cannot change it.
        /// </summary>
        [JsonIgnore]
        public BuildType BuildType { get; }

        /// <summary>
        /// Gets the system's default culture.
        /// </summary>
        [JsonIgnore]
        public CultureInfo EffectiveDefaultCulture => _effectiveDefaultCulture.Value;

        /// <summary>
        /// Gets the actual culture to be used for localization. This is either the configured
        /// value or the system's default culture.
        /// </summary>
        [JsonIgnore]
        public CultureInfo EffectiveLocalizedCulture => _effectiveLocalizedCulture.Value;

        /// <summary>
        /// Gets the SDK identifier for this instance of the SDK.
        /// </summary>
        [JsonIgnore]
        public SdkIdentifier SdkIdentifier => App.SdkIdentifier;

        /// <summary>
        /// Load user settings.
        /// </summary>
        /// <remarks>
        /// <para>
        /// If general settings cannot be loaded from disk, sensible default values are supplied.
        /// </para>
        /// </remarks>
        public static HostSettings Load(
            ISdkConfigurationManager sdkConfigurationManager,
            ISdkDirectoryResolver sdkDirectoryResolver,
            CancellationToken cancellationToken = default)
        {
            // Settings are read from the shared data root, not a per-user location.
            ISdkDirectories sdkDirectories = sdkDirectoryResolver.ResolveSdkDirectories(SdkRootDirectory.SharedData);
            try
            {
                // The async load is run on a pool thread and blocked on, so no captured
                // synchronization context is needed to finish it. Any failure, including
                // cancellation or malformed content, falls through to defaults below.
                return Task.Run(() => sdkConfigurationManager.LoadConfigurationAsync<HostSettings>(sdkDirectories, App.SdkIdentifier, cancellationToken)).GetAwaiter().GetResult();
            }
            catch
            {
                // if no settings file found, return default values
                return new HostSettings();
            }
        }
    }
}
