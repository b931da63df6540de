/*
 * Estimates how long a beacon's storage lasts by multiplying the record count by the sampling
 * interval, and renders the result as readable text.
 */
using Humanizer;
using static Brinolor.BeaconsLib.Beacons.BrinolorBeacon_v0;
using Brinolor.Common.GUI.Converters;
using System;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    class BeaconSetting_RemainedDataCountConverter : Xamarin.Forms.IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var settings = (CBeaconSetting)value;

            if (settings == null)
                return 0;

            // For example, 1000 records every 60 seconds is 60000 seconds. Humanize keeps the two
            // largest units between weeks and milliseconds, joins them with a comma, and uses the
            // culture from TimeSpanToElegantConverter.
            return TimeSpan.FromSeconds(settings.DataCount * settings.PeriodicTask.TotalSeconds).Humanize(2, TimeSpanToElegantConverter.CultureInfo, Humanizer.Localisation.TimeUnit.Week, Humanizer.Localisation.TimeUnit.Millisecond, ", ");
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
