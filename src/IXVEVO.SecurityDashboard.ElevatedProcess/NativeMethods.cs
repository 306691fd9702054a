using System.Runtime.InteropServices;
using System.Text;

namespace IXVEVO.SecurityDashboard.ElevatedProcess
{
    internal static class NativeMethods
    {
        /// <summary>
        /// The values match the Win32 process access rights, so they can be combined with bitwise
        /// OR and passed to OpenProcess.
        /// </summary>
        [Flags]
        public enum ProcessAccessFlags : int
        {
            CreateThread = 0x00000002,
            SetSessionId = 0x00000004,
            VmOperation = 0x00000008,
            VmRead = 0x00000010,
            VmWrite = 0x00000020,
            DupHandle = 0x00000040,
            CreateProcess = 0x00000080,
            SetQuota = 0x00000100,
            SetInformation = 0x00000200,
            QueryInformation = 0x00000400,
            SuspendResume = 0x00000800,
            QueryLimitedInformation = 0x00001000,
            Synchronize = 0x00100000,
            Delete = 0x00010000,
            ReadControl = 0x00020000,
            WriteDac = 0x00040000,
            WriteOwner = 0x00080000,
            /// <summary>
            /// Equals Delete | ReadControl | WriteDac | WriteOwner, which is 0x10000 + 0x20000 +
            /// 0x40000 + 0x80000 = 0xF0000.
            /// </summary>
            StandardRightsRequired = 0x000F0000,
            /// <summary>
            /// Equals StandardRightsRequired | Synchronize | 0xFFFF, which is 0xF0000 + 0x100000 +
            /// 0xFFFF = 0x1FFFFF.
            /// </summary>
            AllAccess = 0x001FFFFF
        }

        /// <summary>
        /// Gets the process ID of the server at the other end of the named pipe
        /// </summary>
        /// <param name="Pipe">The Handle of the named pipe</param>
        /// <param name="ServerProcessId">The Process ID at the other end of the pipe</param>
        /// <returns>True on success, False on failure</returns>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool GetNamedPipeServerProcessId(IntPtr Pipe, out uint ServerProcessId);

        /// <summary>
        /// Gets the full image name of the specified process
        /// </summary>
        /// <param name="hProcess">Handle to the process</param>
        /// <param name="dwFlags">Flags that select the path format</param>
        /// <param name="lpExeName">Receives the full path of the image</param>
        /// <param name="lpdwSize">The buffer size on input, the written length on output</param>
        /// <returns>True if it succeeds, false if it fails.</returns>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        internal static extern bool QueryFullProcessImageName(
            IntPtr hProcess,
            uint dwFlags,
            [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder lpExeName,
            ref uint lpdwSize);

        /// <summary>
        /// Returns IntPtr.Zero on failure, and the cause is then available from
        /// Marshal.GetLastWin32Error. On success, the caller owns the returned handle.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern IntPtr OpenProcess(
            ProcessAccessFlags processAccess,
            bool bInheritHandle,
            int processId);
    }
}
