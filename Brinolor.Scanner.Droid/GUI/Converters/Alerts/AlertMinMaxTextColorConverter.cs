/*
 * Chooses the text color for an alert's threshold: #FF4D32 when a temperature or humidity alert is
 * of type Over, #256CB4 for any other type, and the platform default color for null.
 */
using System;
using Xamarin.Forms;

using  Ta = Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert;
using  Ha = Brinolor.BeaconsLib.Alerts.HumidityScriptAlert;

namespace Brinolor.Scanner.GUI.Converters.Alerts
{
    public class AlertMinMaxTextColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (value == null)
                return Color.Default;

            // Each alert class carries its own nested en_Type enum, so each branch compares
            // against its own Over member. There is no try block here, so an exception raised in
            // either branch propagates out of Convert.
            if (value is Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert.CAlert)
            {
                return (value as Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert.CAlert).Type == Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert.CAlert.en_Type.Over
                    ? Color.FromHex("#FF4D32")
                    : Color.FromHex("#256CB4");
            }
            else
            {
                return (value as Brinolor.BeaconsLib.Alerts.HumidityScriptAlert.CAlert).Type == Brinolor.BeaconsLib.Alerts.HumidityScriptAlert.CAlert.en_Type.Over
                    ? Color.FromHex("#FF4D32")
                    : Color.FromHex("#256CB4");

            }




        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
