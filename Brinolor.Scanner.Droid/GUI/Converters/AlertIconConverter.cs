/*
 * Builds an image file name with the parameter as the base name, and picks the gray variant until
 * the connection stack reports downloaded sensor data.
 */
using Brinolor.BeaconsLib;
using System;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    class AlertIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var val = value as BLEConnectionStack;
            // For example, parameter Temperature gives Temperature_Gray.png for a null or
            // non-stack value, and Temperature.png once HasDownloadedDataSensors is true.
            return  (val == null || val.HasDownloadedDataSensors==false) ? parameter.ToString()+ "_Gray.png" : parameter.ToString() + ".png";
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
