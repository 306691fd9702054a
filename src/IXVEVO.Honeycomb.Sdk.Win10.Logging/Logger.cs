/*
 * Wraps a Serilog logger so that every message carries a header naming the SDK system and the
 * identifier's description. The constructor builds the header and, when enabled, creates the
 * Serilog logger from the given configuration. Each level method passes its template through
 * GetMessageTemplate and then forwards it with the unchanged exception and values. When disabled,
 * no Serilog logger exists and every call does nothing. Dispose reads _state, which the
 * constructor set, before it disposes the inner logger.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Honeycomb.Sdk.Win10.Common;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using Serilog;
using Serilog.Events;

namespace IXVEVO.Honeycomb.Sdk.Win10.Logging
{
    /// <summary>
    /// Internal, so callers receive it only as the ILogger returned by LoggerBuilder.Build.
    /// </summary>
    internal class Logger : ILogger
    {
        public Logger(SdkIdentifier sdkIdentifier, LoggerConfiguration configuration, bool enabled = true)
        {
            // Produces a header such as "[Module] [Scanner]". The indexer throws
            // KeyNotFoundException for a system missing from the table. The header becomes
            // part of the template, so any braces in the description are parsed as placeholders.
            _header = $"[{DescriptionsBySdkSystem[sdkIdentifier.System]}] [{sdkIdentifier.Description}]";

            // With enabled false, _logger stays null, so IsEnabled returns false and every write
            // method does nothing. The header is still computed above and can still throw.
            if (enabled)
            {
                _logger = configuration.CreateLogger();
            }

            // The transition runs last, after the logger exists, and sets the state that Dispose
            // later inspects.
            _state.Transition(State.Value.Instantiated);
        }

        /// <summary>
        /// The null-coalescing fallback makes a disabled logger report false for every level, Fatal
        /// included.
        /// </summary>
        public bool IsEnabled(LogEventLevel level) => _logger?.IsEnabled(level) ?? false;

        /// <summary>
        /// Every write overload has this same shape. The null-conditional call skips all work when
        /// disabled, and the template always carries the header, so property values bind to the
        /// placeholders that follow it.
        /// </summary>
        public void Write(
            LogEventLevel level,
            Exception? exception,
            string? messageTemplate = null,
            params object?[]? propertyValues) => _logger?.Write(
                level,
                exception,
                GetMessageTemplate(messageTemplate),
                propertyValues);

        public void Write(
            LogEventLevel level,
            string? messageTemplate = null,
            params object?[]? propertyValues) => _logger?.Write(
                level,
                GetMessageTemplate(messageTemplate),
                propertyValues);

        public void Fatal(
            Exception? exception,
            string? messageTemplate = null,
            params object?[]? propertyValues) => _logger?.Fatal(
                exception,
                GetMessageTemplate(messageTemplate),
                propertyValues);

        public void Fatal(
            string? messageTemplate = null,
            params object?[]? propertyValues) => _logger?.Fatal(
                GetMessageTemplate(messageTemplate),
                propertyValues);

        public void Error(
            Exception? exception,
            string? messageTemplate = null,
            params object?[]? propertyValues) => _logger?.Error(
                exception,
                GetMessageTemplate(messageTemplate),
                propertyValues);

        public void Error(
            string? messageTemplate = null,
            params object?[]? propertyValues) => _logger?.Error(
                GetMessageTemplate(messageTemplate),
                propertyValues);

        public void Warning(
            Exception? exception,
            string? messageTemplate = null,
            params object?[]? propertyValues) => _logger?.Warning(
                exception,
                GetMessageTemplate(messageTemplate),
                propertyValues);

        public void Warning(
            string? messageTemplate = null,
            params object?[]? propertyValues) => _logger?.Warning(
                GetMessageTemplate(messageTemplate),
                propertyValues);

        public void Information(
            Exception? exception,
            string? messageTemplate = null,
            params object?[]? propertyValues) => _logger?.Information(
                exception,
                GetMessageTemplate(messageTemplate),
                propertyValues);

        public void Information(
            string? messageTemplate = null,
            params object?[]? propertyValues) => _logger?.Information(
                GetMessageTemplate(messageTemplate),
                propertyValues);

        public void Debug(
            Exception? exception,
            string? messageTemplate = null,
            params object?[]? propertyValues) => _logger?.Debug(
                exception,
                GetMessageTemplate(messageTemplate),
                propertyValues);

        public void Debug(
            string? messageTemplate = null,
            params object?[]? propertyValues) => _logger?.Debug(
                GetMessageTemplate(messageTemplate),
                propertyValues);

        public void Verbose(
            Exception? exception,
            string? messageTemplate = null,
            params object?[]? propertyValues) => _logger?.Verbose(
                exception,
                GetMessageTemplate(messageTemplate),
                propertyValues);

        public void Verbose(
            string? messageTemplate = null,
            params object?[]? propertyValues) => _logger?.Verbose(
                GetMessageTemplate(messageTemplate),
                propertyValues);

        /// <summary>
        /// The inner logger is disposed only when BeginDispose returns a value below Disposing.
        /// EndDispose runs in both cases, after any inner dispose.
        /// </summary>
        public void Dispose()
        {
            if (_state.BeginDispose() < State.Value.Disposing)
            {
                _logger?.Dispose();
            }

            _state.EndDispose();
        }

        /// <summary>
        /// A null template yields the bare header; otherwise one space joins the two, so "Started
        /// {Count}" becomes "[Host] [Scanner] Started {Count}". An empty string gives the header
        /// plus a trailing space.
        /// </summary>
        private string GetMessageTemplate(string? messageTemplate) => messageTemplate switch
        {
            null => _header,
            _ => $"{_header} {messageTemplate}"
        };

        private readonly string _header;
        /// <summary>
        /// Null when logging was disabled, which is why every member reaches it through ?. or a
        /// null check.
        /// </summary>
        private readonly global::Serilog.Core.Logger? _logger;
        /// <summary>
        /// Holds the lifecycle value that the constructor sets and Dispose reads.
        /// </summary>
        private State _state;

        /// <summary>
        /// Every system is mapped, and the constructor depends on this lookup.
        /// </summary>
        private static readonly Dictionary<SdkSystem, string> DescriptionsBySdkSystem = new()
        {
            [SdkSystem.Host] = "Host",
            [SdkSystem.Module] = "Module",
            [SdkSystem.Presentation] = "Presentation",
            [SdkSystem.ClientSecurityManager] = "ClientSecurityManager"
        };
    }
}
