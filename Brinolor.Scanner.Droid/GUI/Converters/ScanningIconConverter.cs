/*
 * Maps the bound scanning flag to one of two image file names; ConvertBack throws, so it only
 * suits one-way bindings.
 */
using System;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    /// <summary>
    /// IsScanning to the scan button image.
    /// </summary>
    public class ScanningIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The unboxing cast throws for null or any value that is not a bool.
            return (bool)value ? "btScanning.png" : "btScan.png";
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
