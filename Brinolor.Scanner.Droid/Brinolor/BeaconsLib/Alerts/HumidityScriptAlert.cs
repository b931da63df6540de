/*
 * Scans the humidity readings of a beacon's sensors for runs that stay above MaxHumidity or below
 * MinHumidity, and turns each run into an alert. Excecute walks each humidity sensor's readings in
 * order and keeps at most one open run at a time, holding its start date and two shared lists of
 * that run's readings. When a run ends, or the sensor's readings run out, it passes those lists to
 * StopMaxHumidity or StopMinHumidity. Those return a CAlert with the run's span and statistics, or
 * null when the run is shorter than MinPeriod. Only non-null alerts are added to the beacon's
 * Alerts collection.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using OxyPlot;
using Brinolor.BeaconsLib.Alerts;
using Brinolor.BeaconsLib.Models.ViewModels;
using Brinolor.BeaconsLib.Sensors;
using Brinolor.Scanner.Models;
using System;
using System.Collections.Generic;
using System.Linq;


namespace Brinolor.BeaconsLib.Alerts
{
    public class HumidityScriptAlert : AlertsScriptBase
    {
        #region DP

        double mMinHumidity = default(double);
        double mMaxHumidity = default(double);
        /// <summary>
        /// With the default of zero, every run qualifies, even a single reading, because a span of
        /// zero is not less than zero.
        /// </summary>
        TimeSpan mMinPeriod = default(TimeSpan);


        public double MinHumidity
        {
            get => mMinHumidity;
            set => Set(() => MinHumidity, ref mMinHumidity, value);
        }

        public double MaxHumidity
        {
            get => mMaxHumidity;
            set => Set(() => MaxHumidity, ref mMaxHumidity, value);
        }

        public TimeSpan MinPeriod
        {
            get => mMinPeriod;
            set => Set(() => MinPeriod, ref mMinPeriod, value);
        }

        /// <summary>
        /// Carries one run's summary values in addition to the fields set on AlertVM, and Type
        /// records which threshold was crossed.
        /// </summary>
        public class CAlert : AlertVM
        {
            public enum en_Type
            {
                Over,
                Below,
            }

            public float Max { get; internal set; }
            public float Min { get; internal set; }
            public float Avg { get; internal set; }
            public float Delta { get; internal set; }
            public float Median { get; internal set; }
            public en_Type Type { get; internal set; }

            public CAlert(AlertsScriptBase t_AlertsScript) : base(t_AlertsScript)
            {
            }
        }

        #endregion DP

        #region Private

        #endregion Private

        #region Public

        /// <summary>
        /// Alerts are appended to the beacon's existing Alerts collection, and nothing here removes
        /// earlier entries.
        /// </summary>
        public override void Excecute(BrinolorBeaconBase t_Beacon)
        {
            var xBeaconVM = t_Beacon as BrinolorBeacon_v0_VM;
            var xAlerts = xBeaconVM.Alerts;

            // Start of the open over-range run. It is non-null only while that run is open, and
            // xErrors then holds at least the reading that opened it.
            DateTime? xLarger_StartDateErr_f = null;

            DateTime? xBelow_StartDateErr_f = null;

            // Both lists are shared by the over and below runs and always describe the one run
            // currently open. They are cleared whenever a run starts or closes.
            List<KeyValuePair<DateTime, float>> xErrors = new List<KeyValuePair<DateTime, float>>();
            List<ISensorItem_DateValue> xReadings = new List<ISensorItem_DateValue>();

            foreach (var xSensor in t_Beacon.Sensors)
            {
                if (xSensor.Readings != null)
                {
                    foreach (object xItem in xSensor.Readings)
                    {
                        // Readings from sensors of other types are skipped, so the lists stay
                        // empty for them and the flush below does nothing.
                        if (xSensor.Type == en_SensorsTypes.Humidity)
                        {
                            var xReading = xItem as ISensorItem_DateValue;

                            // The comparison is strict: with MaxHumidity 70, a reading of 70
                            // counts as in range and closes an open over run.
                            if (xReading.Value > MaxHumidity)
                            {
                                if (xLarger_StartDateErr_f == null)
                                {
                                    // A jump straight from below range to above range closes the
                                    // below run first, so the two runs never mix readings in the
                                    // shared lists.
                                    if (xBelow_StartDateErr_f != null)
                                    {
                                        var xAlert = StopMinHumidity(xErrors, MinHumidity, xReadings, xSensor);
                                        if (xAlert != null)
                                            xAlerts.Add(xAlert);
                                        xBelow_StartDateErr_f = null;
                                    }

                                    xErrors.Clear();
                                    xReadings.Clear();
                                    xLarger_StartDateErr_f = xReading.Date;
                                }

                                xErrors.Add(new KeyValuePair<DateTime, float>(xReading.Date, xReading.Value));
                                xReadings.Add(xReading);
                            }
                            else if (xLarger_StartDateErr_f != null)
                            {
                                var xAlert = StopMaxHumidity(xErrors, MaxHumidity, xReadings, xSensor);
                                if (xAlert != null)
                                    xAlerts.Add(xAlert);
                                xLarger_StartDateErr_f = null;
                                xErrors.Clear();
                                xReadings.Clear();
                            }

                            // This test also runs after the over branch. Provided MinHumidity is
                            // below MaxHumidity, an over-range reading lands in the else-if, where
                            // any below run has already been closed above.
                            if (xReading.Value < mMinHumidity)
                            {
                                if (xBelow_StartDateErr_f == null)
                                {
                                    if (xLarger_StartDateErr_f != null)
                                    {
                                        var xAlert = StopMaxHumidity(xErrors, MaxHumidity, xReadings, xSensor);
                                        if (xAlert != null)
                                            xAlerts.Add(xAlert);
                                        xLarger_StartDateErr_f = null;
                                    }

                                    xErrors.Clear();
                                    xReadings.Clear();
                                    xBelow_StartDateErr_f = xReading.Date;
                                }

                                xErrors.Add(new KeyValuePair<DateTime, float>(xReading.Date, xReading.Value));
                                xReadings.Add(xReading);
                            }
                            else if (xBelow_StartDateErr_f != null)
                            {
                                var xAlert = StopMinHumidity(xErrors, MinHumidity, xReadings, xSensor);
                                if (xAlert != null)
                                    xAlerts.Add(xAlert);
                                xBelow_StartDateErr_f = null;
                                xErrors.Clear();
                                xReadings.Clear();
                            }
                        }
                    }
                    // A run still open when this sensor's readings end is flushed here, so no run
                    // carries over into the next sensor. A non-null over start selects the over
                    // alert; otherwise the open run must be a below run.
                    if (xErrors.Count > 0)
                    {
                        if (xLarger_StartDateErr_f != null)
                        {
                            var xAlert = StopMaxHumidity(xErrors, MaxHumidity, xReadings, xSensor);
                            if (xAlert != null)
                                xAlerts.Add(xAlert);
                        }
                        else
                        {
                            var xAlert = StopMinHumidity(xErrors, MinHumidity, xReadings, xSensor);
                            if (xAlert != null)
                                xAlerts.Add(xAlert);
                        }
                        xErrors.Clear();
                        // The next sensor starts with no episode open.
                        xReadings.Clear();
                        xLarger_StartDateErr_f = null;
                        xBelow_StartDateErr_f = null;
                    }
                }
            }
        }

        /// <summary>
        /// Callers pass only non-empty lists, because First and Last throw on an empty one. The
        /// span is the last key minus the first, which assumes the readings arrive in time order.
        /// </summary>
        CAlert StopMinHumidity(List<KeyValuePair<DateTime, float>> errs, double t_f_Range, IEnumerable<ISensorItem_DateValue> Readings, SensorBaseVM t_Sensor)
        {
            var xStart = errs.First().Key;
            var xLast = errs.Last().Key;
            // For example, with MinPeriod at 15 minutes, readings at 0, 5 and 10 minutes span 10
            // minutes, so no alert is made.
            if (xLast - xStart < MinPeriod)
                return null;

            // Delta is how far the lowest reading fell below the threshold: MinHumidity 30 and a
            // low of 25.5 give 4.5. The format 00.00 shows 5.2 as 05.20. ToArray copies the
            // readings, so clearing the shared list afterwards leaves the alert's array intact,
            // and every reading must be a SensorDataBaseVM or the cast throws.
            return new CAlert(this)
            {
                Title = "Below humidity",
                Img = "Humidity_Low.png",
                Type = CAlert.en_Type.Below,
                Sensor = t_Sensor,

                Delta = (float)t_f_Range - errs.Min(q => q.Value),
                Readings = Readings.Cast<SensorDataBaseVM>().ToArray(),

                Start = xStart,
                End = xLast,
                Period = xLast - xStart,

                ShortDescription = "<font color=\"Blue\">" + errs.Min(q => q.Value).ToString("00.00") + " %</font>",

                Max = errs.Max(q => q.Value),
                Min = errs.Min(q => q.Value),
                Avg = errs.Average(q => q.Value),
                Median = (float)errs.Median(q => q.Value),
            };
        }

        /// <summary>
        /// Mirrors StopMinHumidity for over-range runs and has the same non-empty precondition and
        /// MinPeriod cutoff.
        /// </summary>
        CAlert StopMaxHumidity(List<KeyValuePair<DateTime, float>> errs, double t_f_Range, IEnumerable<ISensorItem_DateValue> Readings, SensorBaseVM t_Sensor)
        {
            var xStart = errs.First().Key;
            var xLast = errs.Last().Key;
            if (xLast - xStart < MinPeriod)
                return null;

            // Delta is the peak minus the threshold: MaxHumidity 70 and a peak of 78 give 8. The
            // description shows the peak rather than the low.
            return new CAlert(this)
            {
                Title = "Over humidity",
                Img = "Humidity_High.png",
                Type = CAlert.en_Type.Over,
                Sensor = t_Sensor,

                Delta = errs.Max(q => q.Value) - (float)t_f_Range,
                Readings = Readings.Cast<SensorDataBaseVM>().ToArray(),

                Start = xStart,
                End = xLast,
                Period = xLast - xStart,

                ShortDescription = "<font color=\"Red\">" + errs.Max(q => q.Value).ToString("00.00") + " %</font>",

                Max = errs.Max(q => q.Value),
                Min = errs.Min(q => q.Value),
                Avg = errs.Average(q => q.Value),
                Median = (float)errs.Median(q => q.Value),
            };
        }
        #endregion Public
    }
}
