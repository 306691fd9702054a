using System.Reflection;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public sealed class UnloadedAssemblyInfo
    {
        public UnloadedAssemblyInfo(Assembly assembly)
        {
            Assembly = assembly;
        }

        public Assembly Assembly { get; }
    }
}
