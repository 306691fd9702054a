/*
 * Serilog consults this policy when a pipe message or its metadata is logged with @ destructuring.
 * Metadata becomes a structure of its two GUIDs. Any ICorrelatedMessage becomes a structure
 * holding only that metadata, tagged with the message's runtime type name.
 */
using System.Diagnostics.CodeAnalysis;
using Serilog.Core;
using Serilog.Events;

namespace IXVEVO.SecurityDashboard.Host.Messaging.LoggingPolicy
{
    /// <summary>
    /// Renders a pipe message as its type name and metadata only, so that no body (paths, values,
    /// passwords) reaches a log.
    /// </summary>
    public sealed class MessageDestructuringPolicy : IDestructuringPolicy
    {
        public bool TryDestructure(object value, ILogEventPropertyValueFactory propertyValueFactory, [NotNullWhen(true)] out LogEventPropertyValue? result)
        {
            switch (value)
            {
                case MessageMetadata metadata:
                    result = new StructureValue(new[]
                    {
                        new LogEventProperty(nameof(MessageMetadata.TypeId), new ScalarValue(metadata.TypeId)),
                        new LogEventProperty(nameof(MessageMetadata.CorrelationId), new ScalarValue(metadata.CorrelationId))
                    }, nameof(MessageMetadata));
                    return true;

                // Metadata is handed back to the factory with destructuring on, so it is rendered
                // by the case above instead of by reflection.
                case ICorrelatedMessage message:
                    result = new StructureValue(new[]
                    {
                        new LogEventProperty(nameof(ICorrelatedMessage.Metadata), propertyValueFactory.CreatePropertyValue(message.Metadata, true))
                    }, message.GetType().Name);
                    return true;

                // Returning false leaves every other value to Serilog's remaining policies and
                // default handling.
                default:
                    result = null;
                    return false;
            }
        }
    }
}
