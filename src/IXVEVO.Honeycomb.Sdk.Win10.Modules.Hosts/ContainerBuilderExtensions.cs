using Autofac;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;

/// <summary>
/// <see cref="ContainerBuilder"/> extension methods.
/// </summary>
public static class ContainerBuilderExtensions
{
    /// <summary>
    /// Adds types required for module management to the specified <see cref="ContainerBuilder"/>.
    /// </summary>
    /// <param name="containerBuilder">
    /// <see cref="ContainerBuilder"/> instance.
    /// </param>
    /// <returns>
    /// <see cref="ContainerBuilder"/> instance.
    /// </returns>
    public static ContainerBuilder RegisterModuleManagementComponents(this ContainerBuilder containerBuilder)
    {
        // Both are single instances, so every resolve shares one loader and its record of loaded
        // assemblies and module infos; per-dependency registration would give each consumer an
        // empty loader.
        containerBuilder.RegisterType<ModuleAssemblyLoader>().As<IModuleAssemblyLoader>().SingleInstance();
        // The locator keeps no state beyond its logger, so one shared instance is enough.
        containerBuilder.RegisterType<ModuleAssemblyLocator>().As<IModuleAssemblyLocator>().SingleInstance();
        return containerBuilder;
    }
}
