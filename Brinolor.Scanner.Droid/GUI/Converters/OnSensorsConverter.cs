/*
 * Picks out the sensors the beacon reports as switched on, by passing each sensor's ID to
 * IsSensorOn, and returns them as an array.
 */
using Brinolor.BeaconsLib.Models.ViewModels;
using System;
using System.Linq;
using Xamarin.Forms;
using Brinolor.BeaconsLib;
using Brinolor.BeaconsLib.Actions;
using Brinolor.Scanner.Models;

namespace Brinolor.Scanner.GUI.Converters
{
    class OnSensorsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null beacon returns the boolean false rather than an empty array. Any other
            // non-null value must be a BrinolorBeacon_v0_VM for the cast to succeed.
            if (value == null)
                return false;


            var beaconVM = (BrinolorBeacon_v0_VM)value;

            return beaconVM.Sensors.Where(q => beaconVM.IsSensorOn((int)q.ID)).ToArray();

        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }

}
