using System;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    /// <summary>
    /// A reading inside an alert is shown red; others in the theme's TextColor.
    /// </summary>
    public class ReadingsDateTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value ? Color.FromHex("#FF4D32") : Application.Current.Resources["TextColor"];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
