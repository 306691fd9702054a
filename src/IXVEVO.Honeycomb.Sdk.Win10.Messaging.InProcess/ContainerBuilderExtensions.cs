/*
 * Adds the in-process message queue to an Autofac builder and returns the builder, so registration
 * calls can be chained.
 */
using Autofac;

namespace IXVEVO.Honeycomb.Sdk.Win10.Messaging.InProcess;

public static class ContainerBuilderExtensions
{
    /// <summary>
    /// One queue serves the whole program.
    /// </summary>
    public static ContainerBuilder RegisterMessagingComponents(this ContainerBuilder containerBuilder)
    {
        containerBuilder.RegisterType<MessageQueue>().As<IMessageQueue>().SingleInstance();

        return containerBuilder;
    }
}
