/*
 * Shows an alert icon beside a sensor when the alert list holds an alert for it. Otherwise it
 * returns null, so no image is set.
 */
using Brinolor.BeaconsLib.Sensors;
using Brinolor.Scanner.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    class SensorHasAlertsConverter : IMultiValueConverter
    {
        public object Convert (object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The first bound value is the sensor and the second is the alert collection. An alert
            // matches when its Sensor compares equal with ==. If either input is null, the result
            // is null.
            var sensor = (SensorBaseVM)values[0];
            var alarms = (IEnumerable<AlertVM>)values[1];

            return ( sensor == null || alarms==null ) ? null : alarms.Any(q => q.Sensor == sensor) ? "Alert.png" : null;


        }

        public object[] ConvertBack (object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
