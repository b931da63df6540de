using System;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    /// <summary>
    /// Scales a reading by the factor given as the parameter, parsed with invariant culture so it
    /// must use a dot decimal point. The reading's text comes from ToString, so it is parsed back
    /// in the current culture.
    /// </summary>
    public class CalibrationTxtConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            float k = float.Parse(parameter.ToString(),System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            return float.Parse(value.ToString(),System.Globalization.CultureInfo.CurrentCulture.NumberFormat) * k;
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            float k = float.Parse(parameter.ToString(), System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
            // ConvertBack divides by the same factor, so a parameter of 0 gives infinity or NaN.
            return float.Parse(value.ToString(), System.Globalization.CultureInfo.CurrentCulture.NumberFormat) / k;
        }
    }
}
