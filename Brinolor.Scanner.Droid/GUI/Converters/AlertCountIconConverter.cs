/*
 * Picks an alert icon for one script: Alert.png when the bound alert collection holds any alert
 * whose ScriptName equals the converter parameter, and Alert_Ok.png otherwise.
 */
using Brinolor.Scanner.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    public class AlertCountIconConverter: IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var alarms = (IEnumerable<AlertVM>)value;
           
            // The parameter is read before the null check, so it must be set even when the
            // collection is null. A null collection yields null, which leaves the icon empty.
            var scriptName = parameter.ToString();
            
            return (alarms==null ) ? null : alarms.Any(q => q.ScriptName == scriptName) ? "Alert.png" : "Alert_Ok.png";

        }
    
        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
