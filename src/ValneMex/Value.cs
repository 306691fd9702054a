using System.Globalization;

namespace ValneMex
{
    /// <summary>
    /// Reads loosely typed values (registry data, parsed JSON). Missing or odd input never throws:
    /// it reads as null, an empty dictionary or list, "", 0 or the 1970 epoch.
    /// </summary>
    public static class Value
    {
        public static readonly DateTime Epoch = DateTime.UnixEpoch;

        public static object? Get(Dictionary<string, object?>? dict, string key)
        {
            return dict != null && dict.TryGetValue(key, out var value) ? value : null;
        }

        public static Dictionary<string, object?> AsDict(object? value)
        {
            return value as Dictionary<string, object?> ?? new Dictionary<string, object?>();
        }

        public static IEnumerable<object?> AsList(object? value)
        {
            return value as IEnumerable<object?> ?? Array.Empty<object?>();
        }

        public static string AsString(object? value)
        {
            return value switch
            {
                string text => text,
                IFormattable number => number.ToString(null, CultureInfo.InvariantCulture),
                _ => "",
            };
        }

        public static long AsLong(object? value)
        {
            return value switch
            {
                long number => number,
                int number => number,
                double number when !double.IsNaN(number) => (long)number,
                string text when long.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) => number,
                _ => 0,
            };
        }

        /// <summary>
        /// A number is seconds since 1970; a string may also hold a date and time. The result is
        /// in UTC, and missing or unreadable input gives the epoch.
        /// </summary>
        public static DateTime AsDateTime(object? value)
        {
            if (value is string text && DateTime.TryParse(text, CultureInfo.InvariantCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var time))
            {
                return time;
            }
            try
            {
                return Epoch.AddSeconds(AsLong(value));
            }
            catch (ArgumentOutOfRangeException)
            {
                return Epoch;
            }
        }
    }
}
