/*
 * Converts a scanning duration in seconds to a picker index and back over six options: 3, 5, 10,
 * 20, 40 and 60 seconds.
 */
using System;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    public class SettingScanningSecConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Here the value is the duration in seconds. Each value maps to the first option at
            // least as long, so 7 gives index 2, which converts back to 10. Anything above 40
            // gives index 5, which converts back to 60.
            int index = (int)value;

            if (index <= 3)
                return 0;
            if (index <= 5)
                return 1;
            if (index <= 10)
                return 2;
            if (index <= 20)
                return 3;
            if (index <= 40)
                return 4;

            return 5;
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            int index = (int)value;

            // Indexes below 0 give 3, and indexes above 4 give 60.
            if (index <= 0)
                return 3;
            if (index <= 1)
                return 5;
            if (index <= 2)
                return 10;
            if (index <= 3)
                return 20;
            if (index <= 4)
                return 40;

            return 60;

        }
    }
}
