using System;

namespace IXVEVO.SecurityDashboard.Utilities.Common
{
    public static class NullCheckExtensions
    {
        /// <summary>
        /// Returns the value, or throws <see cref="ArgumentNullException"/> naming
        /// <paramref name="paramName"/> when it is null.
        /// </summary>
        public static T NotNull<T>(this T? value, string paramName) where T : class
        {
            return value ?? throw new ArgumentNullException(paramName);
        }
    }
}
