/*
 * Collects the disposables the queue returns, so that one Dispose ends every subscription.
 * Subscribe returns the instance for chaining, and its wrapper casts each delivered message to T,
 * which throws if a message of another type arrives under that id.
 */
namespace IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;

/// <summary>
/// Holds a component's subscriptions; disposing it ends them all.
/// </summary>
public sealed class MessageQueueSubscriber(IMessageQueue messageQueue) : IDisposable
{
    private readonly List<IDisposable> _subscriptions = [];

    public MessageQueueSubscriber Subscribe<T>(Guid messageTypeId, Action<T> handler) where T : IMessage
    {
        lock (_subscriptions)
        {
            _subscriptions.Add(messageQueue.Subscribe(messageTypeId, message => handler((T)message)));
        }

        return this;
    }

    public void Dispose()
    {
        lock (_subscriptions)
        {
            _subscriptions.ForEach(a => a.Dispose());
            _subscriptions.Clear();
        }
    }
}
