/*
 * Converts a beacon's periodic task interval to a picker index and back over nine options: 2, 5,
 * 10, 30 and 60 seconds, 2, 5 and 30 minutes, and one hour.
 */
using System;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    public class BeaconSetting_PeriodicTaskConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TimeSpan time = (TimeSpan)value;

            // Compares total seconds, so an interval maps to the first option at least as long.
            // For example, 45 seconds gives index 4, which ConvertBack turns into 60 seconds.
            // Anything over 30 minutes becomes index 8.
            if (time.TotalSeconds <= 2)
                return 0;
            else if (time.TotalSeconds <= 5)
                return 1;
            else if (time.TotalSeconds <= 10)
                return 2;
            else if (time.TotalSeconds <= 30)
                return 3;
            else if (time.TotalSeconds <= 60)
                return 4;
            else if (time.TotalSeconds <= 2*60)
                return 5;
            else if (time.TotalSeconds <= 5*60)
                return 6;
            else if (time.TotalSeconds <= 30*60)
                return 7;
            else
                return 8;
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var index = (int)value;
            // The default case covers index 8 and every other value outside 0 to 7, negatives
            // included, so such an index yields one hour.
            switch (index)
            {
                case 0:
                    return TimeSpan.FromSeconds(2);
                case 1:
                    return TimeSpan.FromSeconds(5);
                case 2:
                    return TimeSpan.FromSeconds(10);
                case 3:
                    return TimeSpan.FromSeconds(30);
                case 4:
                    return TimeSpan.FromSeconds(60);
                case 5:
                    return TimeSpan.FromSeconds(2*60);
                case 6:
                    return TimeSpan.FromSeconds(5 * 60);
                case 7:
                    return TimeSpan.FromSeconds(30 * 60);
                default:
                    return TimeSpan.FromHours(1);
            }
        }
    }
}
