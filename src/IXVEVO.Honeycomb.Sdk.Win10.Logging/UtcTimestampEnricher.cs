/*
 * Adds each event's timestamp converted to UTC as UtcTimestamp, keeping any existing property of
 * that name; default templates format it.
 */
using Serilog.Core;
using Serilog.Events;

namespace IXVEVO.Honeycomb.Sdk.Win10.Logging
{
    public class UtcTimestampEnricher : ILogEventEnricher
    {
        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            var property = propertyFactory.CreateProperty("UtcTimestamp", logEvent.Timestamp.ToUniversalTime());

            logEvent.AddPropertyIfAbsent(property);
        }
    }
}
