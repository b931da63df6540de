/*
 * Converts a beacon's stored record count to a picker index and back, using the option list 100,
 * 200, 500, 1000, 2000, 5000, 10000, 20000.
 */
using System;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    class BeaconSetting_DataCountConverter : Xamarin.Forms.IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing needs a boxed short. Each count maps to the smallest option not below it,
            // so 150 gives index 1 and anything above 10000 gives index 7.
            var count = (short)value;
            if (count <= 100)
                return 0;
            else if (count <= 200)
                return 1;
            else if (count <= 500)
                return 2;
            else if (count <= 1000)
                return 3;
            else if (count <= 2000)
                return 4;
            else if (count <= 5000)
                return 5;
            else if (count <= 10000)
                return 6;
            else
                return 7;
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var index = (int)value;

            // Returns a boxed int. Negative indexes give 100 and indexes above 6 give 20000. A
            // round trip snaps counts up, so 150 comes back as 200.
            if (index <= 0)
                return 100;
            else if (index <= 1)
                return 200;
            else if (index <= 2)
                return 500;
            else if (index <= 3)
                return 1000;
            else if (index <= 4)
                return 2000;
            else if (index <= 5)
                return 5000;
            else if (index <= 6)
                return 10000;
            else
                return 20000;
        }
    }
}
