/*
 * Maps a battery level to one of five battery images in steps of 20 down to 40. Below 40, the
 * alert threshold from Settings separates the one-quarter icon from the empty one.
 */
using System;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    public class BatteryToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // Unboxing needs a boxed float. With a threshold of 20, 55 gives Battery_2_4.png, 25
            // gives Battery_1_4.png and 15 gives Battery_0_4.png.
            var bat = (float)value;

            if (bat >= 80)
                return "Battery_4_4.png";
            if (bat >= 60)
                return "Battery_3_4.png";
            if (bat >= 40)
                return "Battery_2_4.png";
            if (bat >= Settings.BatteryLvlAlert)
                return "Battery_1_4.png";
            
            return "Battery_0_4.png";
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
