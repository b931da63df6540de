/*
 * Shows one beacon's general settings on a Xamarin.Forms page, with a switch per sensor and
 * buttons to apply settings or read system info. SetVM binds the view model and fills the sensor
 * list the switches are bound to. The private BlockNotify flag is shared by SetVM,
 * OnBindingContextChanged and the toggle handler, so that switch changes made in code are ignored.
 * Both buttons act only when the beacon's connection stack is empty, and show a translated alert
 * otherwise.
 */
using Brinolor.BeaconsLib;
using Brinolor.BeaconsLib.Models.ViewModels;
using Brinolor.BeaconsLib.Sensors;
using Brinolor.Scanner.Models.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Brinolor.BeaconsLib.Beacons.BrinolorBeacon_v0;

namespace Brinolor.Scanner.GUI.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeneralPage : ContentPage
    {
        #region Vars
        private BrinolorBeaconsManager mManger;
        #endregion

        #region Constructor
        public GeneralPage()
        {
            InitializeComponent();
            mManger = App.BrinolorBeaconsManager;
        }

        /// <summary>
        /// Chains to the parameterless constructor so InitializeComponent runs and the manager is
        /// set before SetVM assigns the binding context.
        /// </summary>
        public GeneralPage(GeneralPageVM t_VM)
            : this()
        {
            SetVM(t_VM);
        }

        public void SetVM(GeneralPageVM t_VM)
        {
            //Dos not allow to process changes notifications
            //while populating collection that is observed by UI
            BlockNotify = true;

            // VM is kept alongside BindingContext so the event handlers can reach the beacon
            // without casting the binding context.
            BindingContext = VM = t_VM;

            // Notifications stay suppressed while the list is cleared and refilled, then switched
            // back on. Sensor ID 2, always on, is left out of the list, so it gets no switch on this
            // page.
            VM.AvaiableSensors.SupressNotification = true;
            VM.AvaiableSensors.Clear();
            VM.AvaiableSensors.AddRange(VM.Beacon.Sensors.Where(q => q.ID != 2));
            VM.AvaiableSensors.SupressNotification = false;

            BlockNotify = false;
        }
        #endregion

        #region Properties
        public GeneralPageVM VM { get; private set; }
        #endregion

        #region OnChanged
        /// <summary>
        /// The base call pushes the new context down to child controls, whose switches can raise
        /// Toggled as their values bind; the flag makes swIsOn_Toggled ignore those events.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            //Dos not allow to process notifications on controll init phase
            BlockNotify = true;
            base.OnBindingContextChanged();
            BlockNotify = false;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Prevents notification to processing
        /// </summary>
        private bool BlockNotify { get; set; }
        #endregion

        #region Events
        /// <summary>
        /// The cast assumes the beacon view model is a BrinolorBeacon_v0_VM; a different type would
        /// make the cast yield null and the property access throw.
        /// </summary>
        private void Apply_Clicked(object sender, EventArgs e)
        {
            //Check if some operation is already proccessing
            if (((VM.Beacon as BrinolorBeacon_v0_VM).ConnectionStack.IsEmpty))
            {
                VM.Beacon.ApplyPendingSettings();
            }
            else
            {
                Application.Current.MainPage.DisplayAlert(
                    Translation.GetString("dlg_BeaconIsAlreadyProcessing_Title"),
                    Translation.GetString("dlg_BeaconIsAlreadyProcessing_Msg"),
                    Translation.GetString("dlg_BeaconIsAlreadyProcessing_Ok"));
            }
        }

        private void swIsOn_Toggled(object sender, ToggledEventArgs e)
        {
            if (BlockNotify) return;
            var mControl = sender as Switch;
            var t_Sensor = (mControl.BindingContext as SensorBaseVM);
            // Returns early when the switch already matches the beacon's stored state, so a
            // binding that sets the current value writes nothing back.
            if (e.Value == (VM.Beacon as BrinolorBeacon_v0_VM).IsSensorOn((int)t_Sensor.ID))
                return;

            // Turning a sensor on is refused once four or more bits are set in SensorsON; with
            // four sensors on, a fifth switch is pushed back off.
            if (e.Value && (VM.Beacon.BeaconSetting as CBeaconSetting).SensorsON.BitCount() >= 4)
            {
                // The reset is wrapped in BlockNotify so the Toggled event it raises, with value
                // false, is ignored rather than handled as a user action.
                BlockNotify = true;
                mControl.IsToggled = false;
                BlockNotify = false;
                Application.Current.MainPage.DisplayAlert(
            Translation.GetString("dlg_TooMuchSensors_Title"),
            Translation.GetString("dlg_TooMuchSensors_Msg"),
            Translation.GetString("dlg_TooMuchSensors_Ok"));
                return;
            }
            
            (VM.Beacon as BrinolorBeacon_v0_VM).SetSensorOn((int)t_Sensor.ID, e.Value);
        }

        /// <summary>
        /// Uses the same empty connection stack check as Apply_Clicked before asking the beacon to
        /// download its system info.
        /// </summary>
        private void btReadBeaconSystemInfo_Clicked(object sender, EventArgs e)
        {
            if (((VM.Beacon as BrinolorBeacon_v0_VM).ConnectionStack.IsEmpty))
            {
                VM.Beacon.DownloadDeviceSystemInfo();
            }
            else
            {
                Application.Current.MainPage.DisplayAlert(
                    Translation.GetString("dlg_BeaconIsAlreadyProcessing_Title"),
                    Translation.GetString("dlg_BeaconIsAlreadyProcessing_Msg"),
                    Translation.GetString("dlg_BeaconIsAlreadyProcessing_Ok"));
            }
        }

        #endregion
    }
}
