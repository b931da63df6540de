/*
 * Turns a sequence of sensor view models into an array of localized names, using each item's
 * runtime class name as the translation key.
 */
using Humanizer;
using Brinolor.BeaconsLib.Sensors;
using Brinolor.BeaconsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;
using Brinolor.Scanner.Models;
using System.Globalization;

namespace Brinolor.Scanner.GUI.Converters
{
    class BeaconSensorsToNamesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                var sensors = value as IEnumerable<SensorBaseVM>;

                // Count walks the sequence once to size the array and the loop walks it again, so
                // the sequence must yield the same items both times. A null or non-matching value
                // makes Count throw, and the catch returns a one-element array holding the
                // exception message.
                string[] result = new string[sensors.Count()];
                int index = 0;

                foreach (var item in sensors)
                {
                    result[index] = Translation.GetString(item.GetType().Name);
                    index++;
                }

                return result;
            }
            catch (Exception ex)
            {
                return new string[] { ex.Message };
            }
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
