/*
 * Chooses an icon file for a sensor view model according to its sensor type.
 */
using Brinolor.BeaconsLib.Sensors;
using System;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Converters
{
    class SensorIconConverter : Xamarin.Forms.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null gets the SensorOff icon, so null entries, such as the padding
            // SensorsArrayConverter appends, map to the same icon as an unknown type.
            if (value == null)
            {
                return "SensorOff.png";
            }

            var sensor = (SensorBaseVM)value;
            // Only six sensor types have an image, and every other en_SensorsTypes value falls to
            // the default and shows SensorOff.png. A non-null value that is not a SensorBaseVM
            // fails the cast.
            switch (sensor.Type)
            {
                case en_SensorsTypes.Humidity:
                    return "Humidity.png";
                case en_SensorsTypes.Temperature:
                    return "Temperature.png";
                case en_SensorsTypes.Acceleromet:
                    return "Accelerometer.png";
                case en_SensorsTypes.Lux:
                    return "Light.png";
                case en_SensorsTypes.MagneticField:
                    return "Magnetic.png";
                case en_SensorsTypes.Pressure:
                    return "Pressure.png";

                default:
                    return "SensorOff.png";
            }



        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
