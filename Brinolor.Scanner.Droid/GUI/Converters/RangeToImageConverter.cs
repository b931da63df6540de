/*
 * Maps a whole-number signal strength reading to one of four range images, checking the thresholds
 * from strongest down.
 */
using System;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    public class RangeToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed int. For example, -65 gives Range_3_4.png, -80 gives
            // Range_2_4.png and -95 gives Range_1_4.png.
            var rssi = (int)value;

            if (rssi >= -60)
                return "Range_full.png";
            if (rssi >= -70)
                return "Range_3_4.png";
            if (rssi >= -90)
                return "Range_2_4.png";

            return "Range_1_4.png";
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
