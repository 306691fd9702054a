/*
 * Offers a chainable ContainerBuilder extension that registers nothing and returns the same
 * builder.
 */
using Autofac;

namespace IXVEVO.SecurityDashboard.Host
{
    public static class ContainerBuilderExtensions
    {
        public static ContainerBuilder RegisterPreprocessorComponents(this ContainerBuilder containerBuilder)
        {
            return containerBuilder;
        }
    }
}
