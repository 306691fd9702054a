namespace IXVEVO.SecurityDashboard.Sdk.Modules;

/// <summary>
/// Marks a module interface whose modules are loaded by the elevated process.
/// </summary>
[AttributeUsage(AttributeTargets.Interface, Inherited = true, AllowMultiple = false)]
public sealed class ModuleRequiresElevationAttribute : Attribute
{
}
