/*
 * Registers the configuration manager in an Autofac builder as one shared instance and returns the
 * builder for chaining.
 */
using Autofac;

namespace IXVEVO.Honeycomb.Sdk.Win10.Configuration;

public static class ContainerBuilderExtensions
{
    public static ContainerBuilder RegisterConfigurationComponents(this ContainerBuilder containerBuilder)
    {
        containerBuilder.RegisterType<SdkConfigurationManager>().As<ISdkConfigurationManager>().SingleInstance();

        return containerBuilder;
    }
}
