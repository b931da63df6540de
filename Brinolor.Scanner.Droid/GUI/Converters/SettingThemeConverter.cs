/*
 * Maps the theme name to a picker index and back. Only exactly Dark gives 1 and anything else
 * gives 0; back, 1 gives Dark and any other index gives Light.
 */
using System;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    class SettingThemeConverter : IValueConverter
    {
        /// <summary>
        /// Convert theme string to Pickker Index
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The match is case-sensitive, and because of ToString a null value throws.
            if (value.ToString() == "Dark")
                return 1;
            return 0;


        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((int)value == 1)
                return "Dark";
            return "Light";
        }
    }
}
