namespace IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;

public interface IMessageQueue
{
    /// <summary>
    /// Creates a message and delivers it as <see cref="Publish{T}(T)"/> does.
    /// </summary>
    void Publish<T>() where T : IMessage, new();

    /// <summary>
    /// Delivers the message, on the calling thread, to every handler subscribed under its TypeId.
    /// </summary>
    void Publish<T>(T message) where T : IMessage;

    /// <summary>
    /// Disposing the result removes the handler.
    /// </summary>
    IDisposable Subscribe(Guid messageTypeId, Action<IMessage> handler);
}
