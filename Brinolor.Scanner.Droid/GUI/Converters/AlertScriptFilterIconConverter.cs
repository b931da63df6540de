using System;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    /// <summary>
    /// Script name plus the parameter (_Filter_On / _Filter_Off) gives the filter image, as
    /// "Battery" + "_Filter_On" gives Battery_Filter_On.png.
    /// </summary>
    public class AlertScriptFilterIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value + (string)parameter + ".png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
