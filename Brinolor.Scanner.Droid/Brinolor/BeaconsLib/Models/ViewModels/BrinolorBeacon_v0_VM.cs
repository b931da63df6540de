using Humanizer;
using Serilog;
using Brinolor.BeaconsLib.Alerts;
using Brinolor.BeaconsLib.Sensors;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Brinolor.BeaconsLib.Models.ViewModels
{
    public class BrinolorBeacon_v0_VM : Beacons.BrinolorBeacon_v0
    {
        public BrinolorBeacon_v0_VM(string t_lp_Address, SensorBaseVM[] t_Sensors, BrinolorBeaconsManager t_Manager) : base(t_lp_Address, t_Sensors, t_Manager)
        {
            // These three commands can run only while the connection stack is empty. Their
            // CanExecute is not re-queried here, so the UI may not refresh when the stack empties.
            cmdDownloadData = new Command(() => this.DownloadData(), () => this.ConnectionStack.IsEmpty);
            cmdConnect = new Command(() => this.Connect(), () => ConnectionStack.IsEmpty);
            cmdDisconnect = new Command(() => this.Disconnect(), () => ConnectionStack.IsEmpty);
            // Always executable, so a stuck stack can be cleared while it is busy.
            cmdClearStack = new Command(() => this.ConnectionStack.Clear());
            cmdDownloadDeviceSystemInfo = new Command(() => this.DownloadDeviceSystemInfo());
            cmdApplySettingsChanges = new Command(() => this.ApplyPendingSettings());

            // The handler is subscribed but empty; no command state is refreshed when the stack
            // empties.
            ConnectionStack.evStackEmpty += new EventHandler(ConnectionStack_evStackEmpty);
        }
        #region Properties

        public IEnumerable<object> RecivingErrors { get { return mRecivingErrors; } set { Set(() => RecivingErrors, ref mRecivingErrors, value); } }



        /// <summary>
        /// Počet úspěšných stažení od posledního připojení
        /// </summary>
        public int SuccessDownload { get { return mSuccessDownload; } set { Set(() => SuccessDownload, ref mSuccessDownload, value); } }
        /// <summary>
        /// Počet neúspěšných pokusů stažení dat od posledního připojení
        /// </summary>
        public int FailedDownload { get { return mFailedDownload; } set { Set(() => FailedDownload, ref mFailedDownload, value); } }
        /// <summary>
        /// Nejvyšší rychlost přijmu dat v rámci připojení
        /// </summary>
        public float MaxReceivingSpeed { get { return mMaxReceivingSpeed; } set { Set(() => MaxReceivingSpeed, ref mMaxReceivingSpeed, value); } }
        /// <summary>
        /// Nejnižší rychlost přijmu dat v rámci připojení
        /// </summary>
        public float MinReceivingSpeed { get { return mMinReceivingSpeed; } set { Set(() => MinReceivingSpeed, ref mMinReceivingSpeed, value); } }
        /// <summary>
        /// Aritmetický Průměr rychlosti přijmu dat v rámci připojení
        /// </summary>
        public float AvgReceivingSpeed { get { return mAvgReceivingSpeed; } set { Set(() => AvgReceivingSpeed, ref mAvgReceivingSpeed, value); } }
        /// <summary>
        /// Medián rychlosti přijmu dat v rámci připojení
        /// </summary>
        public double MedianReceivingSpeed { get { return mMedianReceivingSpeed; } set { Set(() => MedianReceivingSpeed, ref mMedianReceivingSpeed, value); } }
        /// <summary>
        /// Nejkratší doba stažení od posledního připojení
        /// </summary>
        public TimeSpan MinDownloadTime { get { return mMinDownloadTime; } set { Set(() => MinDownloadTime, ref mMinDownloadTime, value); } }
        /// <summary>
        /// Nejdelší doba stažení od posledního připojení
        /// </summary>
        public TimeSpan MaxDownloadTime { get { return mMaxDownloadTime; } set { Set(() => MaxDownloadTime, ref mMaxDownloadTime, value); } }
        /// <summary>
        /// Aritmetický průměr doby stažení od posledního připojení
        /// </summary>
        public TimeSpan AvgDownloadTime { get { return mAvgDownloadTime; } set { Set(() => AvgDownloadTime, ref mAvgDownloadTime, value); } }
        /// <summary>
        /// Medián doby stažení od posledního připojení
        /// </summary>
        public TimeSpan MedianDownloadTime { get { return mMedianDownloadTime; } set { Set(() => MedianDownloadTime, ref mMedianDownloadTime, value); } }
        /// <summary>
        /// Nejkratší doba pro přijmutí kompletního příkazu v rámci připojení
        /// </summary>
        public TimeSpan MinReceivingTime { get { return mMinReceivingTime; } set { Set(() => MinReceivingTime, ref mMinReceivingTime, value); } }
        /// <summary>
        /// Nejdelší doba pro přijmutí kompletního příkazu v rámci připojení
        /// </summary>
        public TimeSpan MaxReceivingTime { get { return mMaxReceivingTime; } set { Set(() => MaxReceivingTime, ref mMaxReceivingTime, value); } }
        /// <summary>
        /// Aritmetický průměr doby potřebné pro přijmutí kompletního příkazu v rámci připojení
        /// </summary>
        public TimeSpan AvgReceivingTime { get { return mAvgReceivingTime; } set { Set(() => AvgReceivingTime, ref mAvgReceivingTime, value); } }
        /// <summary>
        /// Medián doby potřebné pro přijmutí kompletního příkazu v rámci připojení
        /// </summary>
        public TimeSpan MedianReceivingTime { get { return mMedianReceivingTime; } set { Set(() => MedianReceivingTime, ref mMedianReceivingTime, value); } }
        /// <summary>
        /// Aritmetický průměr množství přijatých dat v rámci připojení [B]
        /// </summary>
        public double AvgBytesReceived { get { return mAvgBytesReceived; } set { Set(() => AvgBytesReceived, ref mAvgBytesReceived, value); } }
        /// <summary>
        /// Medián množství přijatých dat v rámci připojení [B]
        /// </summary>
        public double MedianBytesReceived { get { return mMedianBytesReceived; } set { Set(() => MedianBytesReceived, ref mMedianBytesReceived, value); } }

        public override void OnAllDataReaded()
        {
            // The base handler and the alert rebuild are marshalled to the main thread because the
            // data-read callback may come from another thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                base.OnAllDataReaded();
                RecreateAlerts();
            });
        }

        public override void UpdateAdv(byte[] t_ScanRecord)
        {
            base.UpdateAdv(t_ScanRecord);
            // Advertisement data can change which sensors report as on, so the visible list is
            // refreshed after every scan record.
            RecreateSensorsOn();
        }

        public override void RaisePropertyChanged([CallerMemberName] string propertyName = null)
        {
            // A change of BeaconSetting can switch sensors on or off, so SensorsOn is rebuilt
            // before listeners are notified.
            if (propertyName == nameof(BeaconSetting))
            {
                RecreateSensorsOn();
            }
            base.RaisePropertyChanged(propertyName);
        }

        public void RecreateAlerts(AlertsScriptBase t_Script = null)
        {
            // Set before the delayed work starts so the UI sees processing at once. It is reset
            // only after the scripts have run, 100 ms or more later.
            AlertsProcessing = true;
            // The scripts run on the main thread, one rebuild after another, so the bound
            // collections and properties change where the UI reads them.
            Task
                .Delay(100)
                .ContinueWith(q =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // Notifications stay suppressed while alerts are rebuilt. The single
                        // RaisePropertyChanged afterwards replaces one event per added or removed
                        // alert.
                        Alerts.SupressNotification = true;
                        if (t_Script == null)
                        {
                            // Alert budou vytvořeny pro všechny ovladače dle nastavení

                            Alerts.Clear();
                            // One failing script aborts the remaining scripts in the loop, but the
                            // flags below are still reset.
                            try
                            {
                                foreach (var tmp_Script in AlertsScripts)
                                    tmp_Script.Excecute(this);
                            }
                            catch (Exception e)
                            {
                                Serilog.Log.Error(e, "Alerts compute error");
                            }
                        }
                        else
                        {
                            // Budou vytvořeny nebo aktualizovány alerty pouze pro jeden ovladač
                            Alerts.RemoveWhere(x => x.Script == t_Script);
                            try
                            {
                                t_Script.Excecute(this);
                            }
                            catch (Exception e)
                            {
                                Serilog.Log.Error(e, "Alerts compute error");
                            }
                        }

                        Alerts.SupressNotification = false;
                        RaisePropertyChanged(nameof(Alerts));
                        AlertsProcessing = false;
                        // Stays true from the first completed run onward; nothing shown here
                        // resets it.
                        AlertsComputed = true;
                    });
                });
        }

        public bool AlertsProcessing { get { return mAlertsProcessing; } set { Set(() => AlertsProcessing, ref mAlertsProcessing, value); } }
        private bool mAlertsProcessing = false;
        public bool AlertsComputed { get { return mAlertsComputed; } set { Set(() => AlertsComputed, ref mAlertsComputed, value); } }
        private bool mAlertsComputed = false;


        public ObservableCollectionEx<BeaconsLib.Sensors.SensorBaseVM> SensorsOn { get { return mSensorsOn; } }
        private ObservableCollectionEx<BeaconsLib.Sensors.SensorBaseVM> mSensorsOn = new ObservableCollectionEx<BeaconsLib.Sensors.SensorBaseVM>();

        /// <summary>
        /// All sensors except the Warning type; a new array is built on every read.
        /// </summary>
        public SensorBaseVM[] SensorsWW { get { return Sensors.Where(q => q.Type != en_SensorsTypes.Warning).ToArray(); } }


        /// <summary>
        /// Rebuilds SensorsOn from the sensors reported on, always excluding Warning. For
        /// example, if sensors 1 and 3 are on, the list becomes [1, 3].
        /// </summary>
        public void RecreateSensorsOn()
        {
            var ons = Sensors.Where(q => IsSensorOn((int)q.ID) && q.Type != en_SensorsTypes.Warning).ToArray();
            // Set comparison ignores order and duplicates. If the same sensors are already
            // present, nothing is rebuilt or raised, which avoids redundant UI refreshes on every
            // advertisement.
            if (ons.All(q => mSensorsOn.Contains(q)) && mSensorsOn.All(q => q != null && ons.Contains(q)))
                return;
            // Clear and AddRange run with notifications suppressed. One SensorsOn change is raised
            // instead of a reset event followed by one event per item.
            mSensorsOn.SupressNotification = true;
            mSensorsOn.Clear();
            mSensorsOn.AddRange(ons);
            mSensorsOn.SupressNotification = false;
            RaisePropertyChanged(nameof(SensorsOn));
        }

        public ObservableCollectionEx<Scanner.Models.AlertVM> Alerts { get { return mAlerts; } }
        private ObservableCollectionEx<Scanner.Models.AlertVM> mAlerts = new ObservableCollectionEx<Scanner.Models.AlertVM>();


        public ObservableCollectionEx<AlertsScriptBase> AlertsScripts { get { return mAlertsScripts; } }
        private ObservableCollectionEx<AlertsScriptBase> mAlertsScripts = new ObservableCollectionEx<AlertsScriptBase>();
        #endregion


        #region Commands

        /// <summary>
        /// Download log data with date from log...
        /// </summary>
        public Command cmdDownloadData { get; private set; }
        public Command cmdConnect { get; private set; }
        public Command cmdDisconnect { get; private set; }
        public Command cmdClearStack { get; private set; }
        public Command cmdDownloadDeviceSystemInfo { get; private set; }
        public Command cmdApplySettingsChanges { get; private set; }
        #endregion
        IEnumerable<object> mRecivingErrors;

        int mSuccessDownload;
        int mFailedDownload;

        float mMaxReceivingSpeed;
        float mMinReceivingSpeed;
        float mAvgReceivingSpeed;
        double mMedianReceivingSpeed;
        TimeSpan mMinDownloadTime;
        TimeSpan mMaxDownloadTime;
        TimeSpan mAvgDownloadTime;
        TimeSpan mMedianDownloadTime;
        TimeSpan mMinReceivingTime;
        TimeSpan mMaxReceivingTime;
        TimeSpan mAvgReceivingTime;
        TimeSpan mMedianReceivingTime;
        double mAvgBytesReceived;
        double mMedianBytesReceived;
        #region Methods

        private void ConnectionStack_evStackEmpty(object sender, EventArgs e)
        {
        }

        #endregion
    }
}
