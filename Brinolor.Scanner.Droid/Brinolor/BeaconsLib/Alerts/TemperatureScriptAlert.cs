/*
 * Scans each temperature sensor's readings of a beacon for runs of consecutive values strictly
 * above MaxTemperature or strictly below MinTemperature and adds one alert per qualifying run to
 * the beacon's Alerts list. Excecute walks the readings in order and keeps a single open run in
 * lp_Errors and lp_Readings; a run closes when a reading leaves its range, when the opposite range
 * starts, or when the sensor's readings end. StopMaxTemperatur and StopMinTemperatur turn a closed
 * run into a CAlert holding its statistics, or return null when the run spans less than MinPeriod.
 * Run state is reset between sensors, so no run crosses two sensors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brinolor.BeaconsLib.Models.ViewModels;
using Brinolor.BeaconsLib.Sensors;

namespace Brinolor.BeaconsLib.Alerts
{
    public class TemperatureScriptAlert : AlertsScriptBase
    {

        /// <summary>
        /// Alert for one run, carrying its direction and the statistics of the run's values; the
        /// setters are internal, so only this assembly fills them.
        /// </summary>
        public class CAlert : Brinolor.Scanner.Models.AlertVM
        {
            public enum en_Type
            {
                Over,
                Below
            }
            
            public en_Type Type   { get; internal set; }
            public Single  Avg    { get; internal set; }
            public Single  Median { get; internal set; }
            public Single  Max    { get; internal set; }
            public Single  Min    { get; internal set; }
            public Single  Delta  { get; internal set; }

            public CAlert(AlertsScriptBase t_AlertsScript) : base(t_AlertsScript) { }
        }
        public override void Excecute(BrinolorBeaconBase t_Beacon)
        {

            


            // The beacon must be a BrinolorBeacon_v0_VM, or this cast throws InvalidCastException.
            var lp_Alerts = ((BrinolorBeacon_v0_VM)t_Beacon).Alerts;




            // Start dates of the open over-Max and below-Min runs; null means no run is open. With
            // MinTemperature below MaxTemperature at most one is set, and lp_Errors and lp_Readings
            // hold that run's readings.
            DateTime? lp_MaxStartDate = null;
            DateTime? lp_MinStartDate = null;

            List<KeyValuePair<DateTime, Single>> lp_Errors = new List<KeyValuePair<DateTime, Single>>();
            List<ISensorItem_DateValue> lp_Readings        = new List<ISensorItem_DateValue>();

            foreach (SensorBaseVM lp_Sensor in t_Beacon.Sensors)
            {

                if (lp_Sensor.Readings == null)
                    continue;


                foreach (var lp_Reading in lp_Sensor.Readings)
                {

                    // The sensor type is checked per reading, so readings of non-temperature
                    // sensors are skipped one by one and never touch the run state.
                    if (lp_Sensor.Type != en_SensorsTypes.Temperature)
                        continue;


                    // Every reading of a temperature sensor must implement ISensorItem_DateValue,
                    // or lp_DateValue is null and lp_DateValue.Date throws.
                    ISensorItem_DateValue lp_DateValue = lp_Reading as ISensorItem_DateValue;

                    DateTime lp_Date = lp_DateValue.Date;



                    //  Wächst die Temperatursensorkurve über dem Max-Wert?
                    if (lp_DateValue.Value> MaxTemperature)
                    {



                        //  ==> Ja
                        if (lp_MaxStartDate == null)
                        {
                            //  Ist der erste Wert in der Kurve über dem Max-Wert. Den Beginn der Alert-Period setzen.


                            //  Wenn schon einmal ein Alert Festgestellt wurde, dann diesen werten.
                            if (lp_MinStartDate != null)
                            { 

                                // A below-Min run open on the previous reading is closed before
                                // the lists are cleared; otherwise its readings would be discarded
                                // without evaluation.
                                CAlert lp_Alert = StopMinTemperatur(lp_Errors, MinTemperature, lp_Readings, lp_Sensor);

                                if (lp_Alert != null)
                                    lp_Alerts.Add(lp_Alert);

                                lp_MinStartDate = null;
                            }

                            lp_Errors     .Clear();
                            lp_Readings   .Clear();
                            // The run's start date marks it open; the first value is appended just
                            // below.
                            lp_MaxStartDate = lp_Date;
                        }

                        
                        lp_Errors     .Add(new KeyValuePair<DateTime, Single>(lp_DateValue.Date, lp_DateValue.Value));
                        lp_Readings   .Add            (lp_DateValue);

                    }
                    else
                    {
                        //  ==> Nein
                        if (lp_MaxStartDate != null)
                        {
                            //  Ist der erste Wert in der Kurve unter dem Max-Wert. Das Ende der Alert-Period setzen.

                            
                            CAlert lp_Alert = StopMaxTemperatur(lp_Errors, MaxTemperature, lp_Readings, lp_Sensor);

                            if (lp_Alert != null)
                                    lp_Alerts.Add(lp_Alert);

                            lp_MaxStartDate = null;
                            
                            // Clearing after evaluation lets the next run start with empty lists.
                            lp_Errors.Clear();
                            lp_Readings.Clear();
                        }
                    }




                    //  Sinkt die Temperatursensorkurve unter den Min-Wert?
                    if (lp_DateValue.Value< MinTemperature)
                    {


                        //  ==> Ja
                        if (lp_MinStartDate == null)
                        {
                            //  Ist der erste Wert in der Kurve unter dem Min-Wert. Den Beginn der Alert-Period setzen.



                            //  Wenn schon einmal ein Alert Festgestellt wurde, dann diesen werten.
                            if (lp_MaxStartDate != null)
                            {

                                // Mirrors the Max branch: an open over-Max run is evaluated before
                                // its readings are cleared.
                                CAlert lp_Alert = StopMaxTemperatur(lp_Errors, MaxTemperature, lp_Readings, lp_Sensor);
                                if (lp_Alert != null)
                                    lp_Alerts.Add(lp_Alert);

                                lp_MaxStartDate = null;
                            }


                            lp_Errors  .Clear();
                            lp_Readings.Clear();
                            lp_MinStartDate = lp_Date;
                        }

                        lp_Errors     .Add(new KeyValuePair<DateTime, Single>(lp_DateValue.Date, lp_DateValue.Value));
                        lp_Readings   .Add            (lp_DateValue);
                    }
                    else
                    {
                        //  ==> Nein
                        if (lp_MinStartDate != null)
                        {
                            //  Ist der erste Wert in der Kurve über dem Min-Wert. Das Ende der Alert-Period setzen.


                            CAlert lp_Alert = StopMinTemperatur(lp_Errors, MinTemperature, lp_Readings, lp_Sensor);

                            if (lp_Alert != null)
                                lp_Alerts.Add(lp_Alert);

                            lp_MinStartDate = null;

                            lp_Errors.Clear();
                            lp_Readings.Clear();
                        }
                    }

                }


                // A run still open when this sensor's readings end is evaluated here. A nonzero
                // count means one start is set, so checking lp_MaxStartDate alone picks the kind.
                if (lp_Errors.Count > 0)
                {
                    if (lp_MaxStartDate != null)
                    {
                        //  Berechnung des Durchschnitts
                        CAlert lp_Alert = StopMaxTemperatur(lp_Errors, MaxTemperature, lp_Readings, lp_Sensor);

                        if (lp_Alert != null)
                            lp_Alerts.Add(lp_Alert);
                    }
                    else
                    {
                        //  Berechnung des Durchschnitts
                        CAlert lp_Alert = StopMinTemperatur(lp_Errors, MinTemperature, lp_Readings, lp_Sensor);

                        if (lp_Alert != null)
                            lp_Alerts.Add(lp_Alert);
                    }

                    lp_Errors.Clear();
                }

                // Readings and both start dates are reset for every sensor, including ones with no
                // readings, so the next sensor starts with no run open.
                lp_Readings.Clear();
                lp_MaxStartDate = null;
                lp_MinStartDate = null;

            }


        }

        /// <summary>
        /// Builds a Below alert from a closed run. errs must hold at least one entry, or First
        /// throws; callers call it only while a start date is set, which means at least one value
        /// was added. The period is the last key minus the first, so a one-reading run has a zero
        /// period and yields an alert only if MinPeriod is zero or negative.
        /// </summary>
        CAlert StopMinTemperatur(List<KeyValuePair<DateTime, Single>> errs, Double t_f_Range, IEnumerable<ISensorItem_DateValue> Readings, SensorBaseVM t_Sensor)
        {
            var lp_Start = errs.First().Key;
            var lp_End = errs.Last().Key;

            TimeSpan lp_Period = lp_End - lp_Start;
            if (lp_Period < this.MinPeriod)
                return null;


            return new CAlert(this)
            {
                Title = "Below temperature",
                Img = "Temperature_Low.png",
                Type = CAlert.en_Type.Below,
                Sensor = t_Sensor,
                Start = lp_Start,
                End = lp_End,
                Period = lp_Period,
                ShortDescription =
                    "<font color=\"Blue\">" + errs.Min(q => q.Value).ToString("00.0") + " °C</font>",

                Delta = (Single)t_f_Range - errs.Min(q => q.Value),

                Readings = Readings.Cast<SensorDataBaseVM>().ToArray(),

                Max = errs.Max(q => q.Value),
                Min = errs.Min(q => q.Value),
                Avg = errs.Average(q => q.Value),
                Median = (Single)errs.Median(q => q.Value)

            };
        }

        /// <summary>
        /// Builds an Over alert in the same way; Delta is the highest value minus MaxTemperature,
        /// and the short description shows that highest value in red, formatted with the current
        /// culture, for example 7.4 as "07.4".
        /// </summary>
        CAlert StopMaxTemperatur(List<KeyValuePair<DateTime, Single>> errs, Double t_f_Range, IEnumerable<ISensorItem_DateValue> Readings, SensorBaseVM t_Sensor)
        {
            var lp_Start = errs.First().Key;
            var lp_End = errs.Last().Key;

            TimeSpan lp_Period = lp_End - lp_Start;
            if (lp_Period < this.MinPeriod)
                return null;


            return new CAlert(this)
            {
                Title = "Over temperature",
                Img = "Temperature_High.png",
                Type = CAlert.en_Type.Over,
                Sensor = t_Sensor,
                Start = lp_Start,
                End = lp_End,
                Period = lp_Period,
                ShortDescription = "<font color=\"Red\">" + errs.Max(q => q.Value).ToString("00.0") + " °C</font>",

                Delta = errs.Max(q => q.Value) - (Single)t_f_Range,

                Readings = Readings.Cast<SensorDataBaseVM>().ToArray(),

                Max = errs.Max(q => q.Value),
                Min = errs.Min(q => q.Value),
                Avg = errs.Average(q => q.Value),
                Median = (Single)errs.Median(q => q.Value)


            };
        }





        Double mMinTemperature;
        /// <summary>
        /// Lower limit; a reading equal to it does not count as below.
        /// </summary>
        public Double MinTemperature
        {
            get { return mMinTemperature; }
            set { Set(() => MinTemperature, ref mMinTemperature, value); }
        }

        Double mMaxTemperature;
        /// <summary>
        /// Upper limit; a reading equal to it does not count as over.
        /// </summary>
        public Double MaxTemperature
        {
            get { return mMaxTemperature; }
            set { Set(() => MaxTemperature, ref mMaxTemperature, value); }
        }

        TimeSpan mMinPeriod;
        /// <summary>
        /// Minimum span from a run's first to its last reading date; until set it is TimeSpan.Zero,
        /// so every run, even a single reading, produces an alert.
        /// </summary>
        public TimeSpan MinPeriod
        {
            get { return mMinPeriod; }
            set { Set(() => MinPeriod, ref mMinPeriod, value); }
        }


    }
}
