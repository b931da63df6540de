/*
 * Maps the export decimal mark to a picker index. A comma gives 0 and any other string gives 1,
 * which converts back to a dot. A non-string value fails the cast.
 */
using System;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    class ExportSettingsDecimalMarkConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((string)value == ",")
                return 0;

            return 1;
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((int)value <= 0)
                return ",";

            return ".";
        }
    }
}
