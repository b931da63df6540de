/*
 * Gives the localized name of a sensor, using the runtime class name of the sensor view model as
 * the translation key.
 */
using Brinolor.BeaconsLib;
using Brinolor.BeaconsLib.Sensors;
using System;
using System.Text;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    class SensorToNameConverter : IValueConverter
    {
       
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                try
                {
                   
                    // The as cast yields null for a null or non-sensor value, so GetType throws
                    // and the catch returns the exception text.
                    return Translation.GetString((value as SensorBaseVM).GetType().Name);
                }
                catch (Exception ex)
                {
                    // On failure the message is shown instead of the name.
                    return ex.Message;
                }
            }

            public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                throw new NotImplementedException();
            }
        }
    }
