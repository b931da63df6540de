/*
 * Builds and refreshes OxyPlot series, axes and alert lines for sensor readings. Each series and
 * axis carries its sensor in Tag and is found again by the sensor's Type, which allows one series
 * and one axis per type in a model. A series is bound to its axis because the series' YAxisKey and
 * the axis' Key are both the sensor's class name. UpdateSeries creates a series on first use and
 * later appends only newer readings; UpdateAlerts needs that series and a matching axis already in
 * the model; CenterSeries sets an axis range from a series' Y values. Colours come from
 * Xamarin.Forms application resources on every call.
 */
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using Brinolor.BeaconsLib.Alerts;
using Brinolor.BeaconsLib.Sensors;
using System;
using System.Linq;
using Brinolor.Scanner.Controls;

namespace Brinolor.Scanner.Database
{
    public static class GraphGenerator
    {
        /// <summary>
        /// Gets the series required for the sensor
        /// Note: Will still have to add points
        /// </summary>
        public static DataPointSeries GetSeries(SensorBaseVM t_Sensor)
        {
            //Get the axis color now
            var l_AxisColorOxy = OxyColor.Parse(ColorExtensions.ToHex((Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["GraphAxis_TextColor"]));

            //Get the name
            var l_SensorName = t_Sensor.GetType().Name.ToString();

            //Get the sensor colors
            var l_HumidityColorOxy = OxyColor.Parse(ColorExtensions.ToHex((Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["GraphHumidityAxis_Color"]));
            // These resource keys must exist in the application resources and hold
            // Xamarin.Forms.Color values, or the lookup or the cast fails before any series is
            // built.
            var l_TemperatureColorOxy = OxyColor.Parse(ColorExtensions.ToHex((Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["GraphTemperatureAxis_Color"]));
            var l_LuxColorOxy = OxyColor.Parse(ColorExtensions.ToHex((Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["GraphLuxAxis_Color"]));

            //Create the serie
            var l_ToReturn = new ThreeColorLineSeries
            {
                Color = l_AxisColorOxy,
                TextColor = l_AxisColorOxy,
                Title = l_SensorName + " ( " + t_Sensor.Readings.Count + " )",
                YAxisKey = l_SensorName,
                Tag = t_Sensor,
                CanTrackerInterpolatePoints = true,
                SelectionMode = SelectionMode.Single,
                InterpolationAlgorithm = InterpolationAlgorithms.CanonicalSpline, //Needs to be smooth otherwise points are skipped
                LimitHi = double.MaxValue,
                LimitLo = double.MinValue,
                MarkerType = MarkerType.None,
            };

            //Get the actual type and use different colors for certain types
            switch (t_Sensor.Type)
            {
                // The series starts with the axis text colour; humidity, temperature and lux
                // switch to their own resource colours. LimitHi and LimitLo stay at the extremes
                // here, so the whole line uses Color until UpdateAlerts sets real limits.
                case en_SensorsTypes.Humidity:
                    l_ToReturn.Color = l_HumidityColorOxy;
                    break;
                case en_SensorsTypes.Temperature:
                    l_ToReturn.Color = l_TemperatureColorOxy;
                    break;

                // Magnetic field and accelerometer series have no interpolation, so their points
                // are joined by straight segments instead of the spline set above.
                case en_SensorsTypes.MagneticField:
                    l_ToReturn.InterpolationAlgorithm = null;
                    break;
                case en_SensorsTypes.Acceleromet:
                    l_ToReturn.InterpolationAlgorithm = null;
                    break;
                case en_SensorsTypes.Lux:
                    l_ToReturn.Color = l_LuxColorOxy;
                    break;
                // Any other type sets the axis text colour again, which is the same value the
                // initializer gave.
                default:
                    l_ToReturn.Color = l_AxisColorOxy;
                    break;


            }

            
            //Add values now
            foreach (var l_Item in t_Sensor.Readings)
            {
                // Only readings that implement ISensorItem_DateValue are plotted; other readings
                // are skipped.
                if(l_Item is ISensorItem_DateValue)
                {
                    var l_ItemDateValue = l_Item as ISensorItem_DateValue;
                    // X is the reading's UTC date converted to the double that DateTimeAxis uses.
                    // Points are added in reading order, and UpdateSeries depends on the last
                    // point being the newest.
                    l_ToReturn.Points.Add(DateTimeAxis.CreateDataPoint(l_ItemDateValue.Date.ToUniversalTime(), (double)l_ItemDateValue.Value));
                }
            }

            // The series is not yet in any model. For its YAxisKey to resolve, the model needs the
            // axis from GetAxis for the same sensor class.
            return l_ToReturn;
        }

        /// <summary>
        /// Updates the data of the given serie
        /// </summary>
        public static void UpdateSeries(SensorBaseVM t_Sensor, PlotModel t_Model)
        {
            // The lookup is by sensor type, not by instance, so a second sensor of an already
            // plotted type feeds the existing series.
            var l_Series = GetSeries(t_Model,t_Sensor.Type);
            if(l_Series == null)
            {
                // The first call for a type builds the series from all readings and returns
                // without the incremental pass below.
                l_Series = GetSeries(t_Sensor);
                t_Model.Series.Add(l_Series);
                return;
            }

            // Starting from DateTime.MinValue makes every reading count as new when the series has
            // no points.
            DateTime l_LastDate = DateTime.MinValue;
            //If we have actual points get the last value
            if(l_Series.Points.Count > 0)
            {
                // The last point is taken as the newest one. Example: the last point is at 10:00
                // UTC and the readings are at 09:55, 10:00 and 10:05, so only the 10:05 reading is
                // appended.
                l_LastDate = DateTimeAxis.ToDateTime(l_Series.Points.Last().X);
            }
            
            //Go through and add the points if the current reading date is newer than the last added
            foreach (var l_Item in t_Sensor.Readings)
            {
                if (l_Item is ISensorItem_DateValue)
                {
                    var l_ItemDateValue = l_Item as ISensorItem_DateValue;
                    // The comparison is done in UTC because X values were stored from UTC dates.
                    var l_ItemDate = l_ItemDateValue.Date.ToUniversalTime();
                    
                    //Only do the added points
                    if(l_ItemDate <= l_LastDate)
                    {
                        // With <=, a reading at the same instant as the last point is skipped, so
                        // repeated calls do not duplicate points. Readings older than the last
                        // point are never added.
                        continue;
                    }


                    // The title's reading count set in GetSeries is not updated here, so it keeps
                    // the count from when the series was created.
                    l_Series.Points.Add(DateTimeAxis.CreateDataPoint(l_ItemDate, (double)l_ItemDateValue.Value));
                }
            }
        }

        /// <summary>
        /// Builds a right-side linear axis for one sensor. Its Key matches the series' YAxisKey,
        /// and its Tag lets the private GetAxis find it by sensor type.
        /// </summary>
        public static Axis GetAxis(SensorBaseVM t_Sensor)
        {
            //Get the axis color now
            var l_AxisColorOxy = OxyColor.Parse(ColorExtensions.ToHex((Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["GraphAxis_TextColor"]));

            //Get the name
            var l_SensorName = t_Sensor.GetType().Name.ToString();

            // With padding at 1, a full data range of margin is added on each side of the data.
            // PositionTier 1 moves the axis one tier out from the plot area, and the axis line
            // itself is transparent while the ticks keep the axis colour.
            var l_ToReturn = new LinearAxis
            {
                AxisTitleDistance = 6,
                MajorGridlineStyle = LineStyle.Solid,
                MajorGridlineThickness = .5,
                MinorGridlineStyle = LineStyle.Dot,
                MinimumPadding = 1,
                MaximumPadding = 1,
                PositionAtZeroCrossing = true,
                PositionTier = 1,
                IntervalLength = 20,
                TickStyle = TickStyle.Crossing,
                TicklineColor = l_AxisColorOxy,
                MinorTicklineColor = l_AxisColorOxy,
                AxislineColor = OxyColors.Transparent,
            };
            var l_Axis = l_ToReturn as Axis;
            
            
            l_Axis.Position = AxisPosition.Right;
            // The Key must equal the YAxisKey that GetSeries gives the series of the same sensor
            // class.
            l_Axis.Key = l_SensorName;
            l_Axis.Title = l_SensorName;
            l_Axis.TitleColor = l_AxisColorOxy;
            // The Tag is read back as a SensorBaseVM by the private GetAxis.
            l_Axis.Tag = t_Sensor;
            l_Axis.TextColor = l_AxisColorOxy;

           

            //Get the actual type and use different colors for certain types
            switch (t_Sensor.Type)
            {
                // Known types replace the class-name title with a one-letter title and a fixed
                // unit, and they style the extra gridline in solid red.
                case en_SensorsTypes.Humidity:
                    l_Axis.Unit = "%";
                    l_Axis.Title = "H";
                    //Enable extra gridline
                    l_Axis.ExtraGridlineColor = OxyColors.Red;
                    l_Axis.ExtraGridlineStyle = LineStyle.Solid;
                    l_Axis.ExtraGridlineThickness = 1;

                    break;
                case en_SensorsTypes.Temperature:
                    l_Axis.Unit = "°C";
                    l_Axis.Title = "T";
                    //Enable extra gridline
                    l_Axis.ExtraGridlineColor = OxyColors.Red;
                    l_Axis.ExtraGridlineStyle = LineStyle.Solid;
                    l_Axis.ExtraGridlineThickness = 1;
                    break;
                case en_SensorsTypes.Lux:
                    l_Axis.Unit = "lx";
                    l_Axis.Title = "L";
                    //Enable extra gridline
                    l_Axis.ExtraGridlineColor = OxyColors.Red;
                    l_Axis.ExtraGridlineStyle = LineStyle.Solid;
                    l_Axis.ExtraGridlineThickness = 1;
                    break;
                // The accelerometer axis gets an empty title and the unit "x".
                case en_SensorsTypes.Acceleromet:
                    l_Axis.Unit = "x";
                    l_Axis.Title = "";
                    //Enable extra gridline
                    l_Axis.ExtraGridlineColor = OxyColors.Red;
                    l_Axis.ExtraGridlineStyle = LineStyle.Solid;
                    l_Axis.ExtraGridlineThickness = 1;
                    break;
                default:
                    l_Axis.Unit = t_Sensor.ValueUnit;
                    // Other types take the unit from the sensor and, as the title, the first
                    // character of the enum name passed through ToStringSafe. For example,
                    // MagneticField starts with 'M'.
                    l_Axis.Title = t_Sensor.Type.ToString().FirstOrDefault().ToStringSafe("(null)");
                    break;
            }

            return l_Axis;
        }

        /// <summary>
        /// Draws the minimum and maximum limits of a temperature or humidity alert script; other
        /// script types do nothing. Each call appends new annotations and does not remove earlier
        /// ones.
        /// </summary>
        public static void UpdateAlerts(PlotModel t_Model, AlertsScriptBase t_Script)
        {

            // This colour is used for the annotation text.
            var l_AxisColorOxy = OxyColor.Parse(ColorExtensions.ToHex((Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["GraphAxis_TextColor"]));

            //T*
            if (t_Script is TemperatureScriptAlert)
            {
                // Both lookups go by sensor type through the Tags, so the model must already hold
                // a temperature axis and series, for example from GetAxis and UpdateSeries.
                var l_Axis = GetAxis(t_Model, en_SensorsTypes.Temperature);
                var l_Series = GetSeries(t_Model, en_SensorsTypes.Temperature);

                //Can't add annotation/limits no axis or series found
                if (l_Axis == null || l_Series == null)
                {
                    // If either is missing, the method returns without adding lines or setting
                    // limits.
                    return;
                }

                // The horizontal line at MaxTemperature is red. Its YAxisKey places Y on the
                // temperature axis scale instead of the model's default axis.
                var l_MaxAnnotation = new LineAnnotation
                {
                    Type = LineAnnotationType.Horizontal,
                    Y = (t_Script as TemperatureScriptAlert).MaxTemperature,
                    TextColor = l_AxisColorOxy,
                    Color = OxyColors.Red,
                    TextVerticalAlignment = VerticalAlignment.Bottom,
                    TextHorizontalAlignment = HorizontalAlignment.Right,
                    StrokeThickness = 1,
                    LineStyle = LineStyle.Solid,
                    YAxisKey = l_Axis.Key,
                };

                // The line at MinTemperature is blue and is placed on the same axis by its key.
                var l_MinAnnotation = new LineAnnotation
                {
                    Type = LineAnnotationType.Horizontal,
                    Y = (t_Script as TemperatureScriptAlert).MinTemperature,
                    Color = OxyColors.Blue,
                    TextColor = l_AxisColorOxy,
                    YAxisKey = l_Axis.Key,

                    TextVerticalAlignment = VerticalAlignment.Top,
                    TextHorizontalAlignment = HorizontalAlignment.Right,
                    StrokeThickness = 1,
                    LineStyle = LineStyle.Solid,
                };

                t_Model.Annotations.Add(l_MaxAnnotation);
                // The series is then recoloured at the same limits: parts above LimitHi draw in
                // red and parts below LimitLo in blue. Example: with Min 2 and Max 8, a reading of
                // 9 draws red, 5 in the normal colour and 1 blue.
                t_Model.Annotations.Add(l_MinAnnotation);
                
                //If valid color the line + tag
                if(l_Series is ThreeColorLineSeries)
                {
                    (l_Series as ThreeColorLineSeries).LimitHi = (t_Script as TemperatureScriptAlert).MaxTemperature;
                    (l_Series as ThreeColorLineSeries).ColorHi = OxyColors.Red;
                    (l_Series as ThreeColorLineSeries).LimitLo = (t_Script as TemperatureScriptAlert).MinTemperature;
                    (l_Series as ThreeColorLineSeries).ColorLo = OxyColors.Blue;
                }

                  
                
            }
            //H*
            else if (t_Script is HumidityScriptAlert)
            {
                // This is the same flow as the temperature branch, using the humidity axis and
                // series.
                var l_Axis = GetAxis(t_Model, en_SensorsTypes.Humidity);
                var l_Series = GetSeries(t_Model, en_SensorsTypes.Humidity);

                //Can't add annotation/limits no axis or series found
                if (l_Axis == null || l_Series == null)
                {
                    // If the humidity axis or series is missing, nothing is added.
                    return;
                }

                // The line at MaxHumidity is red and bound to the humidity axis by key.
                var l_MaxAnnotation = new LineAnnotation
                {
                    Type = LineAnnotationType.Horizontal,
                    Y = (t_Script as HumidityScriptAlert).MaxHumidity,
                    Color = OxyColors.Red,
                    TextColor = l_AxisColorOxy,
                    TextVerticalAlignment = VerticalAlignment.Bottom,
                    TextHorizontalAlignment = HorizontalAlignment.Right,
                    StrokeThickness = 1,
                    LineStyle = LineStyle.Solid,
                    YAxisKey = l_Axis.Key,
                };

                // The line at MinHumidity is blue.
                var l_MinAnnotation = new LineAnnotation
                {
                    Type = LineAnnotationType.Horizontal,
                    Y = (t_Script as HumidityScriptAlert).MinHumidity,
                    Color = OxyColors.Blue,
                    TextColor = l_AxisColorOxy,
                    YAxisKey = l_Axis.Key,
                    TextVerticalAlignment = VerticalAlignment.Top,
                    TextHorizontalAlignment = HorizontalAlignment.Right,
                    StrokeThickness = 1,
                    LineStyle = LineStyle.Solid,
                };

                t_Model.Annotations.Add(l_MaxAnnotation);
                // After both lines are added, the humidity series gets the same red and blue limit
                // colouring.
                t_Model.Annotations.Add(l_MinAnnotation);

                //If valid color the line + tag
                if (l_Series is ThreeColorLineSeries)
                {
                    (l_Series as ThreeColorLineSeries).LimitHi = (t_Script as HumidityScriptAlert).MaxHumidity;
                    (l_Series as ThreeColorLineSeries).ColorHi = OxyColors.Red;
                    (l_Series as ThreeColorLineSeries).LimitLo = (t_Script as HumidityScriptAlert).MinHumidity;
                    (l_Series as ThreeColorLineSeries).ColorLo = OxyColors.Blue;
                }

                
            }
        }

        /// <summary>
        /// Sets the axis Minimum and Maximum from the series' Y values.
        /// </summary>
        public static void CenterSeries(DataPointSeries t_Series, Axis t_Axis)
        {
            //Return if no points
            if (t_Series.Points.Count == 0)
            {
                // With no points, the axis is given a fixed range of 0 to 1.
                t_Axis.Minimum = 0;
                t_Axis.Maximum = 1;
                return;
            }

            //If only 1 point
            if (t_Series.Points.Count == 1)
            {
                //Min
                t_Axis.Minimum = t_Series.Points[0].Y - 0.1f;
                // With one point, the range is the value ±0.1. For example, Y = 21 gives roughly
                // 20.9 to 21.1, since 0.1f is a float widened to double.
                t_Axis.Maximum = t_Series.Points[0].Y + 0.1f;
                return;
            }

            //Centering
            double l_Lowest = t_Series.Points.Min(q => q.Y);
            // Each margin is half the distance from the extreme to the mean. Example: Y values 10,
            // 12 and 20 give a mean of 14, a minimum of 10 − 4×0.5 = 8 and a maximum of 20 + 6×0.5
            // = 23.
            double l_Highest = t_Series.Points.Max(q => q.Y);
       
            var l_Avarage = t_Series.Points.Average(q => q.Y);
            //Min
            t_Axis.Minimum = l_Lowest - (l_Avarage - l_Lowest) * 0.5;
            // The maximum is never set below AbsoluteMinimum + 1.
            t_Axis.Maximum = Math.Max(l_Highest + (l_Highest - l_Avarage) * 0.5, t_Axis.AbsoluteMinimum + 1);
            
        }

        #region Only for intenral

        /// <summary>
        /// Returns the first series whose Tag is a sensor of the given type, or null if there is
        /// none. Untagged series are skipped.
        /// </summary>
        private static DataPointSeries GetSeries(PlotModel t_Model, en_SensorsTypes t_Type)
        {
            //Try to find by tag
            return t_Model.Series.FirstOrDefault(q => q.Tag != null && (q.Tag as SensorBaseVM).Type == t_Type) as DataPointSeries;
        }

        /// <summary>
        /// Returns the first tagged axis whose sensor has the given type, or null.
        /// </summary>
        private static Axis GetAxis(PlotModel t_Model, en_SensorsTypes t_Type)
        {
            //Try to find by tag
            return t_Model.Axes.FirstOrDefault(q => q.Tag != null && (q.Tag as SensorBaseVM).Type == t_Type);
        }

        #endregion
    }
}
