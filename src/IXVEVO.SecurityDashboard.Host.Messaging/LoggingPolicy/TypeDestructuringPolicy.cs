using System;
using System.Diagnostics.CodeAnalysis;
using Serilog.Core;
using Serilog.Events;

namespace IXVEVO.SecurityDashboard.Host.Messaging.LoggingPolicy
{
    /// <summary>
    /// Renders a <see cref="Type"/> (logged as {@Request} or {@Response}) as its name instead of
    /// walking the reflection object's properties.
    /// </summary>
    public sealed class TypeDestructuringPolicy : IDestructuringPolicy
    {
        public bool TryDestructure(object value, ILogEventPropertyValueFactory propertyValueFactory, [NotNullWhen(true)] out LogEventPropertyValue? result)
        {
            result = value is Type type ? new ScalarValue(type.Name) : null;
            return result is not null;
        }
    }
}
