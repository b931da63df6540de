/*
 * Formats the threshold of a temperature or humidity alert for display: the Max value for Over
 * alerts and the Min value otherwise, with a °C or % suffix. Null input, and any failure while
 * reading the alert, give null.
 */
using Brinolor.Scanner.Models;
using System;
using Xamarin.Forms;
using static Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert;

using  Ta = Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert;
using  Ha = Brinolor.BeaconsLib.Alerts.HumidityScriptAlert;

namespace Brinolor.Scanner.GUI.Converters.Alerts
{
    public class AlertMinMaxConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (value == null)
                return null;

            object result;
            try
            {
                if (value is Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert.CAlert)
                {
                    var alert = value as Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert.CAlert;
                    // The unqualified CAlert resolves through the using static import to the
                    // temperature alert's nested type. Format 0.# keeps at most one decimal in the
                    // current culture, so 21.46 becomes 21.5°C and 30 becomes 30°C.
                    result = (alert.Type == CAlert.en_Type.Over) ? alert.Max.ToString("0.#") + "°C" : alert.Min.ToString("0.#") + "°C";
                }
                else
                {
                    // Every non-temperature value lands here. If it is not a humidity alert, the
                    // as cast gives null, the property access throws, and the catch returns null.
                    var alert = value as Brinolor.BeaconsLib.Alerts.HumidityScriptAlert.CAlert;
                    result = (alert.Type == Brinolor.BeaconsLib.Alerts.HumidityScriptAlert.CAlert.en_Type.Over) ? alert.Max.ToString("0.#") + "%" : alert.Min.ToString("0.#") + "%";

                }


            }
            catch (Exception ex)
            {
                result = null;
            }


            return result;


        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
