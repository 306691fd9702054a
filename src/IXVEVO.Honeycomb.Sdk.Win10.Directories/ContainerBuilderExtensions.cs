/*
 * Registers SdkDirectoryResolver as the ISdkDirectoryResolver service in Autofac, returning the
 * same builder so calls can chain.
 */
using Autofac;

namespace IXVEVO.Honeycomb.Sdk.Win10.Directories;

public static class ContainerBuilderExtensions
{
    public static ContainerBuilder RegisterDirectoriesComponents(this ContainerBuilder containerBuilder)
    {
        containerBuilder.RegisterType<SdkDirectoryResolver>().As<ISdkDirectoryResolver>();

        return containerBuilder;
    }
}
