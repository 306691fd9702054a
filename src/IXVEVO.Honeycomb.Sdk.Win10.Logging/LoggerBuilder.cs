/*
 * Collects Serilog sinks and settings into one LoggerConfiguration and turns it into an ILogger.
 * The constructor fixes a Verbose floor and adds the UtcTimestamp enricher. Each LogTo method adds
 * a sink with its own minimum level and returns the builder for chaining. Build runs an optional
 * delegate, adds a destructuring rule for SdkIdentifier and hands the configuration to Logger.
 * File sinks compute their path when they are called, so the resolver and identifier must already
 * be set at that point.
 */
using System;
using System.IO;
using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Directories;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using Serilog;
using Serilog.Events;
using Serilog.Formatting;
using Serilog.Formatting.Compact;
using Serilog.Sinks.SystemConsole.Themes;

namespace IXVEVO.Honeycomb.Sdk.Win10.Logging
{
    public class LoggerBuilder
    {
        /// <summary>
        /// For a builder whose directory resolver and identifier are given to
        /// <see cref="Build(ISdkDirectoryResolver, SdkIdentifier, bool)"/>; its sinks come from
        /// configuration actions.
        /// </summary>
        public LoggerBuilder() : this(null!, null!)
        {
        }

        /// <summary>
        /// The global floor is Verbose, so nothing is dropped before the sinks and each sink's own
        /// minimumLevel does the filtering. The enricher supplies the UtcTimestamp property that
        /// the default output templates format.
        /// </summary>
        public LoggerBuilder(ISdkDirectoryResolver sdkDirectoryResolver, SdkIdentifier sdkIdentifier)
        {
            _sdkDirectoryResolver = sdkDirectoryResolver;
            _sdkIdentifier = sdkIdentifier;

            _loggerConfiguration
                .MinimumLevel
                .Is(LogEventLevel.Verbose)
                .Enrich
                .With<UtcTimestampEnricher>();
        }

        /// <summary>
        /// With the defaults, Debug and Verbose events are dropped at this sink.
        /// standardErrorFromLevel sends events at or above that level to standard error instead of
        /// standard output.
        /// </summary>
        public LoggerBuilder LogToConsoleWithHumanReadableFormatting(
            LogEventLevel minimumLevel = LogEventLevel.Information,
            string outputTemplate =
                "[{UtcTimestamp:yyyy-MM-ddTHH:mm:ss.fffffffzzz} {Level:u3}] {Message:lj}{NewLine}{Exception}",
            IFormatProvider? formatProvider = null,
            LogEventLevel? standardErrorFromLevel = null,
            ConsoleTheme? theme = null)
        {
            _loggerConfiguration.WriteTo.Console(
                minimumLevel,
                outputTemplate,
                formatProvider,
                standardErrorFromLevel: standardErrorFromLevel,
                theme: theme);

            return this;
        }

        public LoggerBuilder LogToConsoleWithCompactJsonFormatting(
            LogEventLevel minimumLevel = LogEventLevel.Information,
            LogEventLevel? standardErrorFromLevel = default,
            bool rendered = false)
        {
            // When rendered is true, the formatter writes the rendered message text instead of
            // only the raw template.
            ITextFormatter formatter = rendered
                ? new RenderedCompactJsonFormatter()
                : new CompactJsonFormatter();

            _loggerConfiguration.WriteTo.Console(
                formatter,
                minimumLevel,
                standardErrorFromLevel: standardErrorFromLevel);

            return this;
        }

        public LoggerBuilder LogToDebugWithHumanReadableFormatting(
            LogEventLevel minimumLevel = LogEventLevel.Information,
            string outputTemplate =
                "[{UtcTimestamp:yyyy-MM-ddTHH:mm:ss.fffffffzzz} {Level:u3}] {Message:lj}{NewLine}{Exception}",
            IFormatProvider? formatProvider = null)
        {
            _loggerConfiguration.WriteTo.Debug(
                minimumLevel,
                outputTemplate,
                formatProvider);

            return this;
        }

        /// <summary>
        /// Reads _sdkIdentifier and _sdkDirectoryResolver, which at this point only the
        /// two-argument constructor has set; the parameterless constructor leaves both null.
        /// </summary>
        public LoggerBuilder LogToFileWithHumanReadableFormatting(
            ISdkDirectories sdkDirectories,
            LogEventLevel minimumLevel = LogEventLevel.Information,
            string outputTemplate =
                "[{UtcTimestamp:yyyy-MM-ddTHH:mm:ss.fffffffzzz} {Level:u3}] {Message:lj}{NewLine}{Exception}",
            IFormatProvider? formatProvider = null,
            long fileSizeLimitInBytes = 1000000000L, // 1 GB
            RollingInterval rollingInterval = RollingInterval.Day,
            bool rollOnFileSizeLimit = true)
        {
            // CreateDirectory also succeeds when the directory already exists, so adding several
            // file sinks does not fail here.
            if (Directory.CreateDirectory(sdkDirectories.LogsDirectory) == null)
            {
                ExceptionHelper.ThrowIOException(
                    $"Failed to create logs directory \"{sdkDirectories.LogsDirectory}\".", null);
            }

            // For example, logs directory "C:\Logs" and fragment "abc" give "C:\Logs\abc..log".
            string path = Path.Join(sdkDirectories.LogsDirectory, GetLogFilename(_sdkIdentifier));

            // The default limit is 1,000,000,000 bytes. With rollOnFileSizeLimit true, Serilog
            // starts a new file at the limit instead of stopping writes, and it also rolls by
            // rollingInterval.
            _loggerConfiguration.WriteTo.File(
                path,
                minimumLevel,
                outputTemplate,
                formatProvider,
                fileSizeLimitInBytes,
                rollingInterval: rollingInterval,
                rollOnFileSizeLimit: rollOnFileSizeLimit);

            return this;
        }

        public LoggerBuilder LogToFileWithCompactJsonFormatting(
            ISdkDirectories sdkDirectories,
            LogEventLevel minimumLevel = LogEventLevel.Information,
            long fileSizeLimitInBytes = 1000000000L, // 1 GB
            RollingInterval rollingInterval = RollingInterval.Day,
            bool rollOnFileSizeLimit = true,
            bool rendered = false)
        {
            if (Directory.CreateDirectory(sdkDirectories.LogsDirectory) == null)
            {
                ExceptionHelper.ThrowIOException(
                    $"Failed to create logs directory \"{sdkDirectories.LogsDirectory}\".", null);
            }

            string path = Path.Join(sdkDirectories.LogsDirectory, GetLogFilename(_sdkIdentifier));

            ITextFormatter formatter = rendered
                ? new RenderedCompactJsonFormatter()
                : new CompactJsonFormatter();

            _loggerConfiguration.WriteTo.File(
                formatter,
                path,
                minimumLevel,
                fileSizeLimitInBytes,
                rollingInterval: rollingInterval,
                rollOnFileSizeLimit: rollOnFileSizeLimit);

            return this;
        }

        /// <summary>
        /// Runs the action on the shared configuration at once, so it adds its sinks or enrichers
        /// in call order.
        /// </summary>
        public LoggerBuilder AddLoggerConfigurationAction(Action<LoggerConfiguration> action)
        {
            action(_loggerConfiguration);

            return this;
        }

        /// <summary>
        /// Overwrites the resolver and identifier before building. File sinks added earlier keep
        /// the paths computed from the old values, while the Logger header uses these new ones.
        /// </summary>
        public ILogger Build(ISdkDirectoryResolver sdkDirectoryResolver, SdkIdentifier sdkIdentifier, bool enabled)
        {
            _sdkDirectoryResolver = sdkDirectoryResolver;
            _sdkIdentifier = sdkIdentifier;

            return Build(enabled);
        }

        /// <summary>
        /// customizationDelegate runs before the destructuring rule is added. Serilog allows
        /// CreateLogger only once per LoggerConfiguration, so an enabled Build works once per
        /// builder; with enabled false no logger is created.
        /// </summary>
        public ILogger Build(bool enabled = true, Action<LoggerConfiguration>? customizationDelegate = null)
        {
            customizationDelegate?.Invoke(_loggerConfiguration);

            // An SdkIdentifier logged with the @ operator is captured as Id and Description. Id is
            // in "D" form, which is hex digits in hyphenated 8-4-4-4-12 groups. Each Build call
            // adds this rule again.
            _loggerConfiguration.Destructure.ByTransforming<SdkIdentifier>(sdkIdentifier => new
            {
                Id = sdkIdentifier.Id.ToString("D"),
                sdkIdentifier.Description
            });

            return new Logger(_sdkIdentifier, _loggerConfiguration, enabled);
        }

        private string GetLogFilename(SdkIdentifier sdkIdentifier) =>
            _sdkDirectoryResolver.GetSdkIdentifierPathFragment(sdkIdentifier) + "..log";

        private ISdkDirectoryResolver _sdkDirectoryResolver;
        private SdkIdentifier _sdkIdentifier;
        /// <summary>
        /// One configuration is shared by every method, so sinks and rules accumulate in call
        /// order.
        /// </summary>
        private readonly LoggerConfiguration _loggerConfiguration = new();
    }
}
