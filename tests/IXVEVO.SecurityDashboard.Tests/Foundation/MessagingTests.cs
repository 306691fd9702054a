/*
 * Checks that the in-process queue delivers published messages to a subscriber and stops once the
 * subscription is disposed.
 */
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;
using Xunit;

namespace IXVEVO.SecurityDashboard.Tests.Foundation;

public class MessagingTests
{
    public class PingMessage : IMessage
    {
        public static readonly Guid MessageTypeId = Guid.NewGuid();
        public Guid TypeId => MessageTypeId;
    }

    [Fact]
    public void PublishedMessageReachesSubscriberUntilDisposed()
    {
        var queue = new ContainerBuilder().RegisterMessagingComponents().Build().Resolve<IMessageQueue>();
        var received = new List<PingMessage>();
        var subscriber = new MessageQueueSubscriber(queue).Subscribe<PingMessage>(PingMessage.MessageTypeId, received.Add);

        // Both publish overloads count, with and without an instance, so two messages arrive.
        queue.Publish<PingMessage>();
        queue.Publish(new PingMessage());
        Assert.Equal(2, received.Count);

        subscriber.Dispose();
        queue.Publish<PingMessage>();
        // After Dispose the third publish reaches nobody and the count stays 2.
        Assert.Equal(2, received.Count);
    }
}
