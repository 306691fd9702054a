using System.Reflection;

namespace IXVEVO.Honeycomb.Sdk.Win10.Logging;

public static class LoggerExtensions
{
    /// <summary>
    /// Writes the assembly's name, version and location at Information level and returns the logger.
    /// </summary>
    public static ILogger LogAssemblyInfo(this ILogger logger, Assembly assembly)
    {
        logger.Information(
            "Assembly {AssemblyName} {InformationalVersion} loaded from {Location}",
            assembly.GetName().Name,
            assembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()?.InformationalVersion ?? assembly.GetName().Version?.ToString(),
            assembly.Location);

        return logger;
    }
}
