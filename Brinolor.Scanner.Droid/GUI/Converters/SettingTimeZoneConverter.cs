/*
 * Maps a time zone id to its position in the list from SettingsVM.GetTimeZoneHelpers, and maps a
 * position back to its id.
 */
using System;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    public class SettingTimeZoneConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var timeZone = value.ToString();

            var currentTimeZone = System.TimeZoneInfo.Local;

            // FindIndex returns -1 when the id is not in the list.
            return SettingsVM.GetTimeZoneHelpers().FindIndex(q => q.Id == timeZone);
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var index = (int)value;
            var timezone = SettingsVM.GetTimeZoneHelpers()[index];

            // The lookup throws TimeZoneNotFoundException when the system lacks the id, so only
            // ids the device knows are returned. An index outside the list also throws.
            var tzi = System.TimeZoneInfo.FindSystemTimeZoneById(timezone.Id);


            return timezone.Id;
        }
    }
}
