/*
 * Abstract alert script stored by SQLite and keyed by the beacon's MAC address; the beacon view
 * model calls Excecute on each script to rebuild that beacon's alerts.
 */
using Serilog;
using Brinolor.BeaconsLib.Sensors;
using Brinolor.Scanner.Models;
using SQLite;
using System.Net.Http;
using Xamarin.Forms;

namespace Brinolor.BeaconsLib.Alerts
{
    public abstract class AlertsScriptBase : Brinolor.BaseViewModel
    {
        /// <summary>
        /// Mac adresa připojeného beaconu
        /// </summary>
        [SQLite.PrimaryKey]
        public string BeaconMac { get; set; }

        /// <summary>
        /// SQLite does not store this property, so after loading only BeaconMac comes back from the
        /// table.
        /// </summary>
        [SQLite.Ignore]
        public BrinolorBeaconBase Beacon { get; internal set; }



        public abstract void Excecute(BrinolorBeaconBase t_Beacon);
    }
}
