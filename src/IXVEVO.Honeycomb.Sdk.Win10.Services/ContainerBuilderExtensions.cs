/*
 * Registers the GUID factory and the signature service in an Autofac builder, each as one shared
 * instance.
 */
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Services.DigitalSignature;
using IXVEVO.Honeycomb.Sdk.Win10.Services.GuidFactory;

namespace IXVEVO.Honeycomb.Sdk.Win10.Services;

public static class ContainerBuilderExtensions
{
    public static ContainerBuilder RegisterServiceComponents(this ContainerBuilder containerBuilder)
    {
        containerBuilder.RegisterType<GuidFactory.GuidFactory>().As<IGuidFactory>().SingleInstance();
        // A lambda builds the service so its constructor gets the supported organization list; as
        // a single instance, it runs once per container.
        containerBuilder.Register(_ => new DigitalSignatureService(CertificateSupportedOrganizationNames.GetList()))
                        .As<IDigitalSignatureService>()
                        .SingleInstance();

        return containerBuilder;
    }
}
