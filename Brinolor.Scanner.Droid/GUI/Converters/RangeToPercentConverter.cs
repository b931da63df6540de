/*
 * Scales a reading linearly into a fraction between two bounds, which the parameter gives as
 * from;to.
 */
using System;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    public class RangeToPercentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var param = parameter.ToString().Split(';');

            // Commas are swapped for dots before invariant parsing, so either decimal mark works
            // in both the value and the parameter.
            var rssi = float.Parse(value.ToString().Replace(',','.'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);

            var rFrom = float.Parse(param[0].ToString().Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            var deltaRange = float.Parse(param[1].ToString().Replace(',', '.'), System.Globalization.CultureInfo.InvariantCulture.NumberFormat) - rFrom;


            // With parameter -100;-40, a reading of -70 gives 30 / 60 = 0.5. The result is not
            // clamped, so -30 gives about 1.17.
            return (rssi - rFrom) / deltaRange;
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
