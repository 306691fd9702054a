using System.Collections.Concurrent;
using System.Collections.Immutable;
using IXVEVO.Honeycomb.Sdk.Win10.Identifiers;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using IXVEVO.SecurityDashboard.Host.Services.Messages;
using IXVEVO.SecurityDashboard.Sdk.Services.Alerts;

namespace IXVEVO.SecurityDashboard.Host.Services.Alerts
{
    /// <summary>
    /// Holds the alerts each module reports and counts those newer than the time the user last
    /// viewed the alerts page. Alert times are UTC (the alerts page shows them in local time), so the
    /// last-viewed time is kept in UTC too.
    /// </summary>
    public sealed class AlertService : IAlertService, IAlertResolver
    {
        private readonly IMessageQueue _messageQueue;
        private readonly ConcurrentDictionary<SdkIdentifier, IReadOnlyList<IAlert>> _alerts = new();
        private DateTime _lastViewedTime = DateTime.MinValue;

        public AlertService(IMessageQueue messageQueue)
        {
            _messageQueue = messageQueue;
        }

        public void UpdateAlerts(SdkIdentifier sdkIdentifier, IEnumerable<IAlert> alerts)
        {
            // The module's list is replaced as a whole; the screens reload that module's alerts.
            _alerts[sdkIdentifier] = alerts.ToList();
            _messageQueue.Publish(new AlertsUpdatedMessage(sdkIdentifier));
        }

        public void SetLastViewedTime() => _lastViewedTime = DateTime.UtcNow;

        public int GetTotalUnreadAlerts() => _alerts.Values.SelectMany(a => a).Count(a => a.DateTime > _lastViewedTime);

        public IReadOnlyDictionary<SdkIdentifier, IEnumerable<IAlert>> GetAllAlerts()
            => _alerts.ToImmutableDictionary(x => x.Key, x => (IEnumerable<IAlert>)x.Value);

        public IEnumerable<IAlert> GetAlerts(SdkIdentifier sdkIdentifier)
            => _alerts.TryGetValue(sdkIdentifier, out IReadOnlyList<IAlert>? alerts) ? alerts : [];
    }
}
