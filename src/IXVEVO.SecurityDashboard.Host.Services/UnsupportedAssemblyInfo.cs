using System.Reflection;

namespace IXVEVO.SecurityDashboard.Host.Services
{
    public sealed class UnsupportedAssemblyInfo
    {
        public enum UnsupportedReason
        {
            None,
            /// <summary>
            /// The assembly was compiled against a SDK version that was not supported.
            /// </summary>
            UnsupportedSDKVersion,
            /// <summary>
            /// The assembly was loaded from an unprotected directory.
            /// </summary>
            UnprotectedModulePath,
        }

        public UnsupportedAssemblyInfo(Assembly assembly)
        {
            Assembly = assembly;
        }

        public Assembly Assembly { get; }
        public UnsupportedReason Reason { get; set; }
    }
}
