namespace IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;

/// <summary>
/// A message type's TypeId is the key its subscribers subscribe under.
/// </summary>
public interface IMessage
{
    Guid TypeId { get; }
}
