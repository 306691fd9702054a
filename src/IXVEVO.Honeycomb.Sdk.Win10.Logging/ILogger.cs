/*
 * Declares the logging contract that Logger implements. It offers a level check, a generic Write
 * that takes a LogEventLevel, and one pair of overloads for each Serilog level, with and without
 * an exception.
 */
using System;
using Serilog.Events;

namespace IXVEVO.Honeycomb.Sdk.Win10.Logging
{
    /// <summary>
    /// Disposing releases whatever the implementation writes through. In Logger that is the inner
    /// Serilog logger, and only when one was created.
    /// </summary>
    public interface ILogger : IDisposable
    {
        /// <summary>
        /// Callers can test this before building costly property values. Logger answers false for
        /// every level whenever logging was disabled at construction.
        /// </summary>
        bool IsEnabled(LogEventLevel level);

        /// <summary>
        /// The template is optional. In Logger, a null template leaves only the header as the
        /// message, and the values fill the template's placeholders in order.
        /// </summary>
        void Write(
            LogEventLevel level,
            Exception? exception,
            string? messageTemplate = default,
            params object?[]? propertyValues);

        void Write(
            LogEventLevel level,
            string? messageTemplate = default,
            params object?[]? propertyValues);

        void Fatal(
            Exception? exception,
            string? messageTemplate = null,
            params object?[]? propertyValues);

        void Fatal(
            string? messageTemplate = null,
            params object?[]? propertyValues);

        void Error(
            Exception? exception,
            string? messageTemplate = null,
            params object?[]? propertyValues);

        void Error(
            string? messageTemplate = null,
            params object?[]? propertyValues);

        void Warning(
            Exception? exception,
            string? messageTemplate = null,
            params object?[]? propertyValues);

        void Warning(
            string? messageTemplate = null,
            params object?[]? propertyValues);

        void Information(
            Exception? exception,
            string? messageTemplate = null,
            params object?[]? propertyValues);

        void Information(
            string? messageTemplate = null,
            params object?[]? propertyValues);

        void Debug(
            Exception? exception,
            string? messageTemplate = null,
            params object?[]? propertyValues);

        void Debug(
            string? messageTemplate = null,
            params object?[]? propertyValues);

        void Verbose(
            Exception? exception,
            string? messageTemplate = null,
            params object?[]? propertyValues);

        void Verbose(
            string? messageTemplate = null,
            params object?[]? propertyValues);
    }
}
