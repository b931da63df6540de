using Brinolor.Scanner.Models;
using System;
using Xamarin.Forms;
using static Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert;

using  Ta = Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert;
using  Ha = Brinolor.BeaconsLib.Alerts.HumidityScriptAlert;

namespace Brinolor.Scanner.GUI.Converters.Alerts
{
    /// <summary>
    /// Shows the alert's active threshold: Max for Above, Min otherwise, with one optional decimal,
    /// such as 25.5°C.
    /// </summary>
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
                    var a = value as Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert.CAlert;
                    result = (a.Type == CAlert.en_Type.Over) ? a.Max.ToString("0.#") + "°C" : a.Min.ToString("0.#") + "°C";
                }
                else
                {
                    var a = value as Brinolor.BeaconsLib.Alerts.HumidityScriptAlert.CAlert;
                    result = (a.Type == Brinolor.BeaconsLib.Alerts.HumidityScriptAlert.CAlert.en_Type.Over) ? a.Max.ToString("0.#") + "%" : a.Min.ToString("0.#") + "%";

                }


            }
            catch (Exception ex)
            {
                // Any failure shows no text.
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
