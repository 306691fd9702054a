using SecurityUpdateStatus.res;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SecurityUpdateStatus
{
    /// <summary>
    /// Turns an enum value into the text of its "EnumType_Member" resource. A value with no text
    /// gets the fallback format with its number: PackageError_Unknown_Fmt for package errors,
    /// UnknownValue_Fmt for the rest.
    /// </summary>
    public class TitleFromEnumConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not Enum member)
            {
                return "";
            }
            var type = member.GetType();
            var name = Enum.GetName(type, member);
            var title = name == null ? null : Resources.ResourceManager.GetString(type.Name + "_" + name, Resources.Culture);
            if (title != null)
            {
                return title;
            }
            var format = member is PackageError ? Resources.PackageError_Unknown_Fmt : Resources.UnknownValue_Fmt;
            return string.Format(format, System.Convert.ToInt64(member));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
