/*
 * Maps the export date pattern to a picker index. Only the exact month-first pattern gives 0. Any
 * other string, or null, gives 1, which converts back to the day-first pattern.
 */
using System;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    class ExportSettingsDateFormatConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((value as string) == "MM/dd/yyyy HH:mm:ss")
                return 0;

            return 1;
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((int)value <= 0)
                return "MM/dd/yyyy HH:mm:ss";

            return "dd/MM/yyyy HH:mm:ss";
        }
    }
}
