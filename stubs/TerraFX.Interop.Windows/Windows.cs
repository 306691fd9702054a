// Stand-in for the TerraFX.Interop.Windows package (not served by NuGet here): only the members the
// module locator calls, bound to kernel32 by P/Invoke.
using System.Runtime.InteropServices;
using FILETIME = System.Runtime.InteropServices.ComTypes.FILETIME;

namespace TerraFX.Interop
{
    public static unsafe class Windows
    {
        [DllImport("kernel32", ExactSpelling = true, SetLastError = true)]
        public static extern IntPtr FindFirstFileW(ushort* lpFileName, WIN32_FIND_DATAW* lpFindFileData);

        [DllImport("kernel32", ExactSpelling = true, SetLastError = true)]
        public static extern int FindClose(IntPtr hFindFile);
    }

    public unsafe struct WIN32_FIND_DATAW
    {
        public uint dwFileAttributes;
        public FILETIME ftCreationTime;
        public FILETIME ftLastAccessTime;
        public FILETIME ftLastWriteTime;
        public uint nFileSizeHigh;
        public uint nFileSizeLow;
        public uint dwReserved0;
        public uint dwReserved1;
        public fixed ushort cFileName[260];
        public fixed ushort cAlternateFileName[14];
    }
}
