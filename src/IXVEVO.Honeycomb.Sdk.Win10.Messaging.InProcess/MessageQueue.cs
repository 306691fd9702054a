/*
 * Keeps an in-process registry of handlers keyed by message type id and delivers published
 * messages synchronously on the publisher's thread. One lock guards the dictionary. Publish copies
 * the handler list under that lock and calls the handlers outside it, so a handler may publish,
 * subscribe or unsubscribe without deadlocking.
 */
namespace IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;

public sealed class MessageQueue : IMessageQueue
{
    private readonly object _lock = new();
    private readonly Dictionary<Guid, List<Action<IMessage>>> _handlersByTypeId = [];

    public void Publish<T>() where T : IMessage, new() => Publish(new T());

    public void Publish<T>(T message) where T : IMessage
    {
        Action<IMessage>[] handlers;
        lock (_lock)
        {
            // A copy, so handlers may subscribe or unsubscribe while the message is delivered.
            handlers = _handlersByTypeId.TryGetValue(message.TypeId, out var list) ? [.. list] : [];
        }

        foreach (Action<IMessage> handler in handlers)
        {
            // An exception from a handler stops delivery to the remaining handlers and reaches the
            // publisher.
            handler(message);
        }
    }

    public IDisposable Subscribe(Guid messageTypeId, Action<IMessage> handler)
    {
        lock (_lock)
        {
            if (!_handlersByTypeId.TryGetValue(messageTypeId, out var list))
            {
                _handlersByTypeId[messageTypeId] = list = [];
            }

            list.Add(handler);
        }

        return new Subscription(this, messageTypeId, handler);
    }

    private sealed class Subscription(MessageQueue queue, Guid messageTypeId, Action<IMessage> handler) : IDisposable
    {
        public void Dispose()
        {
            lock (queue._lock)
            {
                // Lists stay in the dictionary after their last handler leaves, so this lookup
                // finds the key. Remove drops one occurrence, so a handler subscribed twice stays
                // subscribed once.
                queue._handlersByTypeId[messageTypeId].Remove(handler);
            }
        }
    }
}
