using System;
using System.Reflection;
using System.Runtime.Loader;
using IXVEVO.Honeycomb.Sdk.Win10.Common;

namespace IXVEVO.Honeycomb.Sdk.Win10.Modules.Hosts;

/// <summary>
/// This class allows a module assembly to have its own unique dependency resolver.
/// This is important because a module assembly may require a different version of a dependency than the host process.
/// Reference: https://learn.microsoft.com/en-us/dotnet/core/tutorials/creating-app-with-plugin-support
/// </summary>
public class ModuleAssemblyLoadContext : AssemblyLoadContext
{
    /// <summary>
    /// Built from the module's own path, so dependencies resolve from the module's folder and its
    /// deps file rather than from the host's.
    /// </summary>
    private readonly AssemblyDependencyResolver _resolver;

    /// <summary>
    /// Initializes a new instance of the <see cref="ModuleAssemblyLoadContext"/> class.
    /// </summary>
    /// <param name="path">
    ///     Full path to the module assembly.
    /// </param>
    public ModuleAssemblyLoadContext(String path)
    {
        // The path must point at the module assembly itself; the resolver reads the dependency
        // manifest that sits beside it.
        _resolver = new AssemblyDependencyResolver(path);
    }

    /// <summary>
    /// Loads an assembly and its dependencies by using this object's custom dependency resolver.
    /// </summary>
    /// <param name="assemblyName">
    /// Name of the assembly to load.
    /// </param>
    /// <returns>
    /// Loaded assembly, or null if the assembly could not be loaded.
    /// </returns>
    protected override Assembly? Load(AssemblyName assemblyName)
    {
        // A null result means this context cannot resolve the name, and returning null lets the
        // runtime fall back to the default context, so shared contract assemblies stay the host's
        // copies.
        String? assemblyPath = _resolver.ResolveAssemblyToPath(assemblyName);
        return assemblyPath == null ? null : LoadFromAssemblyPath(assemblyPath);
    }

    /// <summary>
    /// Loads unmanaged code from the specified path by using this object's custom dependency resolver.
    /// </summary>
    /// <param name="unmanagedDllName">
    /// Name of the unmanaged DLL to load.
    /// </param>
    /// <returns>
    /// A handle to the unmanaged DLL, or zero if it could not be loaded.
    /// </returns>
    protected override IntPtr LoadUnmanagedDll(String unmanagedDllName)
    {
        // Zero tells the runtime to fall back to its default native library search.
        String? path = _resolver.ResolveUnmanagedDllToPath(unmanagedDllName);
        return path == null ? IntPtr.Zero : LoadUnmanagedDllFromPath(path);
    }
}
