using System;
using System.Globalization;
using System.Windows.Data;

namespace SecurityUpdateStatus
{
    /// <summary>
    /// Shows a UTC time (as Value.AsDateTime gives it) in local time, in the culture's general
    /// format.
    /// </summary>
    public class LocalDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not DateTime time)
            {
                return "";
            }
            return time.ToLocalTime().ToString(culture ?? CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
