/*
 * Shows the readings of one sensor of the current beacon, chosen in a picker, and flags each
 * reading that belongs to an alert. SetVM binds a view model, fills the picker with translated
 * sensor type names and subscribes to the beacon. A picker change, a theme change or a beacon
 * "Alerts" change all go through dpSensors_SelectedIndexChanged, which either clears the grid or
 * calls RecreateReadings. RecreateReadings rebuilds VM.Readings after a delay on a background
 * continuation, then hands the result to the grid on the main thread. Dispose detaches the
 * handlers that the constructor and SetVM attach.
 */
using Brinolor.BeaconsLib;
using Brinolor.Common;
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brinolor.Scanner.GUI.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReadingsPage : ContentPage, IDisposable
    {
        BrinolorBeaconsManager mManager;

        public Models.Pages.ReadingsPageVM VM { get; private set; }

        public bool Disappeared { get; private set; }

        public ReadingsPage()
        {
            InitializeComponent();

            // The static App event keeps this page referenced until Dispose removes the handler.
            App.evCurrentThemeChanged += App_evCurrentThemeChanged;

            mManager = App.BrinolorBeaconsManager;
        }

        public void Dispose()
        {
            // Removes the handlers that the constructor and SetVM add, so Dispose must run for the
            // page to stop reacting to theme and beacon changes.
            App.evCurrentThemeChanged -= App_evCurrentThemeChanged;
            if (VM != null)
            {
                VM.Beacon.PropertyChanged -= Beacon_PropertyChanged;
                (VM.Beacon as Brinolor.BeaconsLib.Models.ViewModels.BrinolorBeacon_v0_VM).Alerts.CollectionChanged -= Alerts_CollectionChanged;
            }
        }

        internal void SetVM(Models.Pages.ReadingsPageVM t_VM)
        {
            // Unhooks the previous beacon so its later changes no longer rebuild this page after
            // it switches to another view model.
            if (VM != null)
            {
                VM.Beacon.PropertyChanged -= Beacon_PropertyChanged;
                (VM.Beacon as Brinolor.BeaconsLib.Models.ViewModels.BrinolorBeacon_v0_VM).Alerts.CollectionChanged -= Alerts_CollectionChanged;
            }

            t_VM.IsLoading = true;
            BindingContext = VM = t_VM;

            // Clears the grid so the previous beacon's rows are not shown while the new ones are
            // rebuilt.
            dgReadings.ItemsSource = null;

            try
            {
                // Picker entry i is built from SensorsWW[i], and RecreateReadings relies on that
                // by indexing SensorsWW with SelectedIndex: the third entry selects SensorsWW[2].
                var tmpListOfSensorNames = (VM.Beacon as Brinolor.BeaconsLib.Models.ViewModels.BrinolorBeacon_v0_VM).SensorsWW.Select(q => Translation.GetString(q.GetType().Name)).ToList();

                dpSensors.ItemsSource = tmpListOfSensorNames;
                dpSensors.SelectedIndex = tmpListOfSensorNames.Count == 0 ? -1 : 0;
            }
            catch (Exception)
            {
            }

            dpSensors.SelectedIndex = 0;

            try
            {
                VM.Beacon.PropertyChanged += Beacon_PropertyChanged;
                (VM.Beacon as Brinolor.BeaconsLib.Models.ViewModels.BrinolorBeacon_v0_VM).Alerts.CollectionChanged += Alerts_CollectionChanged;
            }
            catch (Exception)
            {
            }

        }

        private void Beacon_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // HasAlert flags depend on the alerts, so only this property triggers a rebuild.
            if (e.PropertyName == "Alerts")
            {
                dpSensors_SelectedIndexChanged(null, null);
            }
        }

        private void App_evCurrentThemeChanged(object sender, EventArgs e)
        {
            // Uses the same path as a picker change, with null sender and arguments, so the rows
            // are created again for the new theme.
            dpSensors_SelectedIndexChanged(null, null);
        }

        private void dpSensors_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // An index of -1 means no sensor is selected.
                if (dpSensors.SelectedIndex == -1)
                {
                    dgReadings.ItemsSource = null;
                }
                else
                {
                    RecreateReadings();
                }
            }
            catch (Exception)
            {
            }
        }

        private void btDownloadData_Clicked(object sender, EventArgs e)
        {
            VM.Beacon.DownloadData();
        }

        private void Alerts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        private void RecreateReadings()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // Runs at once, before the delayed rebuild, so the busy flag is on and the empty
                // label is hidden during the wait.
                VM.IsRecreating = true;
                lbNoReadings.IsVisible = false;

            });

            // Readings are rebuilt on a background continuation after a 500 ms pause, so only the
            // final main-thread block touches the list control and the "no readings" label. Two
            // rebuilds take turns on the list, and the main-thread block waits for the one running.
            Task.Delay(500).ContinueWith(qa =>
            {
                // The main-thread block locks the same collection, so it cannot hand the list to
                // the grid while a rebuild is still filling it.
                lock (VM.Readings)
                try
                {
                    // The selection is read again after the delay because it may have changed
                    // during the wait.
                    if (dpSensors.SelectedIndex == -1)
                    {
                        VM.Readings.Clear();
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() => VM.IsRecreating = false);
                        return;
                    }

                    var tmpCurrentSensor = (VM.Beacon as Brinolor.BeaconsLib.Models.ViewModels.BrinolorBeacon_v0_VM).SensorsWW[dpSensors.SelectedIndex];

                    // Notifications stay off during the bulk clear and inserts and are turned back
                    // on only on the main thread, where the grid receives the collection again.
                    VM.Readings.SupressNotification = true;

                    VM.Readings.Clear();
                    foreach (var q in tmpCurrentSensor.Readings)
                    {
                        var tmpDS_R = q as Brinolor.BeaconsLib.Sensors.SensorDataBaseVM;
                        var tmpReadingVM = new Models.Pages.ReadingsPageVM.DSReadingVM();

                        // A reading gets an alert flag when any alert's Readings contains it.
                        tmpReadingVM.HasAlert = (VM.Beacon as Brinolor.BeaconsLib.Models.ViewModels.BrinolorBeacon_v0_VM).Alerts.FirstOrDefault(w => w.Readings.Contains(tmpDS_R)) != null;
                        tmpReadingVM.Reading = tmpDS_R;
                        tmpReadingVM.Unit = tmpCurrentSensor.ValueUnit;

                        // Inserting at 0 reverses the sensor's order: readings A, B, C are listed
                        // C, B, A.
                        VM.Readings.Insert(0, tmpReadingVM);
                    }

                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        lock (VM.Readings)
                        {
                            VM.Readings.SupressNotification = false;

                            dgReadings.ItemsSource = VM.Readings;
                            // An empty result shows the label and hides the grid, and a non-empty
                            // one does the reverse.
                            lbNoReadings.IsVisible = VM.Readings.Count == 0;
                            dgReadings.IsVisible = !lbNoReadings.IsVisible;
                            VM.IsRecreating = false;
                        }
                    });
                }
                catch (Exception e)
                {
                    Serilog.Log.Error(e, "Readings rebuild error");
                    // Clears the flag so IsRecreating does not stay true after a failed rebuild.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() => VM.IsRecreating = false);
                }
            });
        }
    }
}
