/*
 * Maps a beacon action object to a localized status title by testing its runtime type against a
 * fixed list of action classes and looking up the matching translation key. ConvertBack is not
 * supported.
 */
using System;
using System.Text;
using Xamarin.Forms;


using Brinolor.BeaconsLib.Actions;

namespace Brinolor.Scanner.GUI.Converters
{
    public class ActionToTitleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The checks run in order with is, so an object that matches more than one listed type
            // gets the first key. Null and any unlisted type fall through to the actionWorking
            // title.
            if (value is Connect)
                return Translation.GetString("actionConnect");
            if (value is Disconnect)
                return Translation.GetString("actionDisconnect");
            if (value is DownloadDataBase)
                return Translation.GetString("actionDownloadDataBase");
            if (value is DiscoverServices)
                return Translation.GetString("actionDiscoverServices");
            if (value is ReadSystemProperty)
                return Translation.GetString("actionReadSystemProperty");
            if (value is WriteSettingProperty)
                return Translation.GetString("actionWriteSettingProperty");
            return Translation.GetString("actionWorking");
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
