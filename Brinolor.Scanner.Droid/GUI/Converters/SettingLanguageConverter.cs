/*
 * Maps the language setting to a picker index and back. Convert gives 1 for pl-pl in any letter
 * case and 0 for anything else; ConvertBack gives pl-pL for 1 and en for every other index.
 */
using System;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    public class SettingLanguageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Lowercasing first lets the stored pl-pL value match.
            if (((string)value).ToLower() == "pl-pl")
                return 1;
            return 0;


        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((int)value == 1)
                return "pl-pL";
            return "en";
        }
    }
}
