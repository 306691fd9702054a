using Autofac;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules;

public static class LifetimeScopeExtensions
{
    /// <summary>
    /// Creates an instance of a type that is not registered, taking its constructor arguments from
    /// the given scope. The child scope that builds it lives as long as the given scope.
    /// </summary>
    public static object ResolveUnregistered(this ILifetimeScope lifetimeScope, Type type) =>
        lifetimeScope.BeginLifetimeScope(builder => builder.RegisterType(type)).Resolve(type);
}
