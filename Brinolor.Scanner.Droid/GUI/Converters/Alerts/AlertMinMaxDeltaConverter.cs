/*
 * Describes how far past its threshold an alert sits. It shows the Delta with a °C or % unit,
 * followed by the translated word Above for Over alerts or Below for every other type. Null input,
 * and any exception while reading the alert, produce null.
 */
using Brinolor.Scanner.Models;
using System;
using System.Text;
using Xamarin.Forms;

using  Ta = Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert;
using  Ha = Brinolor.BeaconsLib.Alerts.HumidityScriptAlert;

namespace Brinolor.Scanner.GUI.Converters.Alerts
{
    class AlertMinMaxDeltaConverter : IValueConverter
    {
      

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (value == null)
                return null;

            object result;
            try
            {
                if ( value is Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert.CAlert )
                {
                    var alert =  value as Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert.CAlert ;
                    // For example, a temperature alert of type Over with Delta 1.24 gives 1.2°C
                    // followed by the Above translation. The unit ends with a space so that the
                    // word stands apart.
                    result = (alert.Type == Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert.CAlert.en_Type.Over) ? alert.Delta.ToString("0.#") + "°C " + Translation.GetString("Above") : alert.Delta.ToString("0.#") + "°C " + Translation.GetString("Below");
                }
                else
                {
                    // Values of neither alert type get null from the as cast, and the exception
                    // raised on reading Type is caught below.
                    var alert =  value as  Brinolor.BeaconsLib.Alerts.HumidityScriptAlert.CAlert ;
                    result = (alert.Type == Brinolor.BeaconsLib.Alerts.HumidityScriptAlert.CAlert.en_Type.Over) ? alert.Delta.ToString("0.#") + "% " + Translation.GetString("Above") : alert.Delta.ToString("0.#") + "% " + Translation.GetString("Below");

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
