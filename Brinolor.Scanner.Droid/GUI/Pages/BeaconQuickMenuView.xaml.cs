/*
 * Shows a bottom-to-top slide-up menu of actions for one beacon, taken from the binding context.
 * Changing the binding context sets VM and rebuilds the details-page view model only when the
 * beacon changes. Size changes switch between a full-screen landscape layout and a capped-height
 * portrait layout. The buttons start a data download, open the shared details page, or export
 * alerts and readings with a progress popup shown.
 */
using Brinolor.Common;
using Brinolor.BeaconsLib;
using Brinolor.Scanner.Database;
using Brinolor.Scanner.Models.Pages;
using Rg.Plugins.Popup.Extensions;
using SlideOverKit;
using System;
using Brinolor.Common.GUI.Controls;

using Xamarin.Forms;
using Brinolor.Scanner.Database;

using Brinolor.BeaconsLib.Models.ViewModels;

namespace Brinolor.Scanner.GUI.Pages
{
    public partial class BeaconQuickMenuView : SlideMenuView
    {
        /// <summary>
        /// Set only in OnBindingContextChanged; it is null when the binding context is not a
        /// BrinolorBeaconBase.
        /// </summary>
        public BrinolorBeaconBase VM { get; private set; }

        /// <summary>
        /// Kept across binding changes while the beacon stays the same, so reopening details for
        /// one beacon reuses the same sub-page view models.
        /// </summary>
        private BeaconDetailsPageVM DetailsVM;
        private bool DetailsVMChanged;

        BrinolorBeaconsManager mManager;

        public BeaconQuickMenuView()
        {
            InitializeComponent();

            mManager = App.BrinolorBeaconsManager;

            // These defaults hold until the first OnSizeAllocated call adjusts them for
            // orientation.
            AnimationDurationMillisecond = 100;

            IsFullScreen = true;
            MenuOrientations = MenuOrientation.BottomToTop;
            HeightRequest = 350;

            BackgroundViewColor = Color.FromRgba(0, 0, 0, 0.5);
        }

        /// <summary>
        /// The last allocated size, so repeated calls with an unchanged size skip the layout
        /// changes.
        /// </summary>
        double width = 0;
        double height = 0;

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;

                // Wider than tall counts as landscape. Portrait height is capped at 350 and leaves
                // 50 units free: height 300 gives min(250, 350) = 250, and height 800 gives 350.
                if (width > height)
                {
                    IsFullScreen = true;

                    WidthRequest = width;
                }
                else
                {
                    IsFullScreen = false;

                    HeightRequest = Math.Min(height - 50, 350);
                    WidthRequest = width;
                }
            }
        }

        private void btDownloadData_Clicked(object sender, EventArgs e)
        {        
            if ((VM as BrinolorBeacon_v0_VM).ConnectionStack.IsEmpty)
            {                
                // Downloading starts only when the beacon's connection stack is empty; otherwise
                // the user is told the beacon is already busy. The cast assumes VM is a
                // BrinolorBeacon_v0_VM.
                VM.DownloadData();
            }
            else
            {
                Application.Current.MainPage.DisplayAlert(Translation.GetString("dlg_BeaconIsAlreadyProcessing_Title"),
                    	                                   Translation.GetString("dlg_BeaconIsAlreadyProcessing_Msg"),
                		                                   Translation.GetString("dlg_BeaconIsAlreadyProcessing_Ok"));
            }
        }

        private async void btDetails_Clicked(object sender, EventArgs e)
        {
            // The shared details page gets this beacon's view model before it is pushed, so it
            // shows the current beacon.
            App.pageBeaconDetails.SetVM(DetailsVM);
            DetailsVMChanged = false;

            await Navigation.PushAsyncSingle(App.pageBeaconDetails);

            // The menu is hidden only after the push has finished.
            HideWithoutAnimations();
        }

        protected override void OnBindingContextChanged()
        {
            VM = BindingContext as BrinolorBeaconBase;

            // Compares by reference, so binding the same beacon again keeps the existing
            // DetailsVM.
            if (DetailsVM == null || DetailsVM.Beacon != VM)
            {
                DetailsVM = new BeaconDetailsPageVM
                {
                    Beacon = VM,
                    AlertsPageVM = new AlertsPageVM { Beacon = VM },
                    GeneralPageVM = new GeneralPageVM { Beacon = VM },
                    ReadingsPageVM = new ReadingsPageVM { Beacon = VM }
                };

                DetailsVMChanged = true;
            }

            base.OnBindingContextChanged();
        }        

        private void btSendReport_Clicked(object sender, EventArgs e)
        {
            
        }

        private async void btExport_Clicked(object sender, EventArgs e)
        {
            // The progress popup stays open through both CSV exports and the zip step.
            await Navigation.PushPopupAsync(App.popupExportingProgress);

            await System.Threading.Tasks.Task.Delay(500);

            // Readings are exported only if the alerts export succeeded. Either failure closes the
            // popup, shows an error and skips the zip.
            bool success = await CSVExport.ExportAlerts(VM);

            if (success)
            {
                success = await CSVExport.ExportReadings(VM);
            }

            if (!success)
            {
                await Navigation.PopPopupAsync();            

                await Application.Current.MainPage.DisplayAlert(Translation.GetString("dlg_ExportError_Title"),
                                                                Translation.GetString("dlg_ExportError_Msg"),
                                                                Translation.GetString("dlg_ExportError_Ok"));

                return;
            }

            await System.Threading.Tasks.Task.Delay(500);

            // Runs only after both CSV exports have succeeded. The progress popup closes once the
            // zip step is done.
            await ExportsCommon.ExportZip(VM);
            await Navigation.PopPopupAsync();
        }
    }
}
