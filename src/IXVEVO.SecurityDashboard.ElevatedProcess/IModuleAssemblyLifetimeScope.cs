/*
 * Contract that ties a module assembly to an Autofac lifetime scope through Register.
 */
using Autofac;
using IXVEVO.Honeycomb.Sdk.Win10.Modules;

namespace IXVEVO.SecurityDashboard.ElevatedProcess;

public interface IModuleAssemblyLifetimeScope
{
    void Register(IModuleAssembly moduleAssembly, ILifetimeScope lifetimeScope);
}
