/*
 * Carries one alert for display. Title, ShortDescription and Img notify bindings through Set.
 * Start, End, Period, Readings and Sensor raise no notification and can be assigned only inside
 * this assembly. The constructor stores the alert script, and ScriptName is derived from it on
 * each read.
 */
using System;
using System.Collections.Generic;
using Brinolor.BeaconsLib.Alerts;
using Brinolor.BeaconsLib.Sensors;

namespace Brinolor.Scanner.Models
{
    public class AlertVM : BaseViewModel
    {
        public AlertVM(AlertsScriptBase t_AlertsScript)
        {
            Script = t_AlertsScript;
        }

        private string mTitle;
        public string Title
        {
            get { return mTitle; }
            set { Set(() => Title, ref mTitle, value); }
        }

        private string mShortDescription;
        public string ShortDescription
        {
            get { return mShortDescription; }
            set { Set(() => ShortDescription, ref mShortDescription, value); }
        }

        private string mImg;
        public string Img
        {
            get { return mImg; }
            set { Set(() => Img, ref mImg, value); }
        }

        public DateTime Start { get; internal set; }
        public DateTime End { get; internal set; }

        public TimeSpan Period { get; internal set; }

        public AlertsScriptBase Script { get; set; }
        /// <summary>
        /// Gives the simple name of the script's runtime type, without its namespace, so Script
        /// must be non-null when this is read.
        /// </summary>
        public string ScriptName { get { return Script.GetType().Name; } }

        public IEnumerable<SensorDataBaseVM> Readings { get; internal set; }

        public SensorBaseVM Sensor { get; internal set; }
    }
}
