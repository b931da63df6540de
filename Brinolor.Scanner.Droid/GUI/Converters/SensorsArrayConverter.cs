/*
 * Builds a list of the beacon's switched-on sensors, padded with null entries to at least five, so
 * the result has a fixed minimum number of slots.
 */
using Brinolor.BeaconsLib.Models.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Brinolor.BeaconsLib;
using Brinolor.BeaconsLib.Actions;
using Brinolor.Scanner.Models;
using Brinolor.BeaconsLib.Sensors;

namespace Brinolor.Scanner.GUI.Converters
{
    class SensorsArrayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
                return false;


            var beaconVM = (BrinolorBeacon_v0_VM)value;

            var result = beaconVM.Sensors.Where(q => beaconVM.IsSensorOn((int)q.ID)).ToList();

            // Padding only adds entries: a beacon with seven active sensors returns all seven, and
            // one with two returns two sensors and three nulls. A null beacon returns false
            // instead.
            while (result.Count < 5)
                result.Add(null);


            return result;

        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
