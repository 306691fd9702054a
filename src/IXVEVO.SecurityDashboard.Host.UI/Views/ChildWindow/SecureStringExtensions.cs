/*
 * Copies a SecureString's characters into a managed UTF-16 byte array through a temporary
 * unmanaged BSTR, which is zeroed and freed afterwards.
 */
using System.Runtime.InteropServices;
using System.Security;

namespace IXVEVO.SecurityDashboard.Host.UI.Views.ChildWindow
{
    public static class SecureStringExtensions
    {
        public static byte[] GetUnicodeBytes(this SecureString secureString)
        {
            var secureStringPtr = Marshal.SecureStringToBSTR(secureString);
            // A BSTR stores its byte length just before the pointer, so "ab" gives 4.
            var len = Marshal.ReadInt32(secureStringPtr, -4);
            var result = new byte[len];
            for (var i = 0; i < len; i++)
            {
                result[i] = Marshal.ReadByte(secureStringPtr, i);
            }
            Marshal.ZeroFreeBSTR(secureStringPtr);
            return result;
        }
    }
}
