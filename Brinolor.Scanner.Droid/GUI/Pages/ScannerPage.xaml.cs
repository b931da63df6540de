/*
 * Shows the list of scanned beacons and keeps a filtered, sorted copy of the scan results in the
 * view model's FiltredBeacons collection. Changes to the full beacon collection pass through
 * ShouldDisplayBeacon, which tests the search text, the battery checkbox and the checked
 * alert-script filters. The filtered collection hooks each member's PropertyChanged on add and
 * unhooks it on remove, so a later Alerts change can drop that beacon or re-sort the list. Search
 * edits and checkbox toggles rebuild the filtered set through RefreshFiltredBeacons, which ends in
 * a sort posted to the main thread. Tapping a beacon opens a slide-over menu with a download
 * toolbar button, and orientation messages switch the toolbar grid between one and two columns.
 */
using Brinolor.BeaconsLib;
using Brinolor.BeaconsLib.Models.ViewModels;
using Brinolor.Common.GUI.Controls;
using Brinolor.Scanner.GUI.Converters;
using Brinolor.Scanner.Models.Pages;
using SlideOverKit;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XFExtensions.Controls.Abstractions;
using Brinolor.BeaconsLib.Models;
using Brinolor.Common;

namespace Brinolor.Scanner.GUI.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScannerPage : MenuContainerPage
    {
        /// <summary>
        /// Also the page's BindingContext; its full Beacons collection is the filter's source and
        /// FiltredBeacons is its output.
        /// </summary>
        private ScannerPageVM VM;
        /// <summary>
        /// App-wide scanning manager, used here only to start and stop scans.
        /// </summary>
        private BrinolorBeaconsManager mManager;
        /// <summary>
        /// Last size passed to OnSizeAllocated, kept so a repeated call with the same size can be
        /// told apart.
        /// </summary>
        private double width;
        private double height;

        #region GUI

        public ScannerPage(ScannerPageVM t_VM)
        {
            InitializeComponent();
            this.BindingContext = VM = t_VM;
            VM.BeaconsManagerVM.Beacons.CollectionChanged += Beacons_CollectionChanged;
            VM.FiltredBeacons.CollectionChanged += FiltredBeacons_CollectionChanged;

            // Pull-to-refresh starts a new scan instead of re-running the filters.
            lvBeacons.RefreshCommand = new Command(() =>
            {
                StartScanning();
            });

            // Restores the search term that tbSearchBar_TextChanged saved, so the filter carries
            // over from the last time the page was used.
            tbSearchBar.Text = Settings.ScannerPage_tbSearchBox_Text;

            mManager = App.BrinolorBeaconsManager;
            this.SlideMenu = new BeaconQuickMenuView();
            // Only a non-portrait start needs rearranging here; later changes, portrait included,
            // arrive through the subscription below.
            var orientationResolver = DependencyService.Get<DeviceOrientation.Forms.Plugin.Abstractions.IDeviceOrientation>(DependencyFetchTarget.GlobalInstance);
            var orientation = orientationResolver.GetOrientation();
            if(orientation != DeviceOrientation.Forms.Plugin.Abstractions.DeviceOrientations.Portrait)
            {
                ApplyOrientation(orientation);
            }

            MessagingCenter.Subscribe<DeviceOrientation.Forms.Plugin.Abstractions.DeviceOrientationChangeMessage>(
                this, DeviceOrientation.Forms.Plugin.Abstractions.DeviceOrientationChangeMessage.MessageId, (message) =>
                {
                    ApplyOrientation(message.Orientation);
                });
        }

        /// <summary>
        /// Landscape puts slFunctions and slAlerts side by side in two equal star columns of row 0.
        /// Any other orientation clears the definitions and re-adds only slAlerts at cell 0,0.
        /// slFunctions is not moved, so after a landscape pass it stays at 0,0 and shares the cell
        /// with slAlerts, one at the top and one at the bottom.
        /// </summary>
        private void ApplyOrientation(DeviceOrientation.Forms.Plugin.Abstractions.DeviceOrientations t_Orientation)
        {
            if (t_Orientation == DeviceOrientation.Forms.Plugin.Abstractions.DeviceOrientations.Landscape )
            {
                bvFiltersSeparator.IsVisible = false;
                grToolbar.ColumnDefinitions.Clear();
                grToolbar.RowDefinitions.Clear();
                grToolbar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grToolbar.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                slAlerts.HorizontalOptions = LayoutOptions.End;
                slAlerts.VerticalOptions = LayoutOptions.End;
                slFunctions.VerticalOptions = LayoutOptions.End;
                slFunctions.HorizontalOptions = LayoutOptions.Start;
                // Both are removed first, so coming back to landscape does not add them twice.
                grToolbar.Children.Remove(slFunctions);
                grToolbar.Children.Remove(slAlerts);
                grToolbar.Children.Add(slFunctions, 0, 0);
                grToolbar.Children.Add(slAlerts, 1, 0);
            }
            else
            {
                bvFiltersSeparator.IsVisible = true;
                grToolbar.ColumnDefinitions.Clear();
                grToolbar.RowDefinitions.Clear();
                grToolbar.Children.Remove(slAlerts);
                grToolbar.Children.Add(slAlerts, 0, 0);
                slAlerts.VerticalOptions = LayoutOptions.Start;
                slAlerts.HorizontalOptions = LayoutOptions.Center;
                slFunctions.VerticalOptions = LayoutOptions.End;
                slFunctions.HorizontalOptions = LayoutOptions.Center;
            }
        }

        /// <summary>
        /// Scan length comes from settings in seconds. Any code other than NoError is sent to
        /// HockeyApp metrics as a string and shown in a translated alert that receives the code
        /// through its format placeholder. The alert is not awaited, so the method returns at once.
        /// </summary>
        public void StartScanning()
        {
            int error = mManager.StartScanning(TimeSpan.FromSeconds(Settings.ScanningTime));
            if (error != BrinolorBeaconsManager.NoError)
            {
                // Metrika error Scanning
                HockeyApp.MetricsManager.TrackEvent("ScanningError", new Dictionary<string, string>() { { "ErrorCode", error.ToString() } }, new Dictionary<string, double>() );

                DisplayAlert(Translation.GetString("ScannerPage_CantStartScanning_Title"),
                                string.Format(Translation.GetString("ScannerPage_CantStartScanning"), error),
                                Translation.GetString("ScannerPage_CantStartScanning_Cancel"));
            }
        }

        #endregion

        #region Filters

        /// <summary>
        /// Zkontroluje zda Beacon spluje filtry, tim pridait do "Filtrovane"
        /// </summary>
        /// <param name="t_Beacon"></param>
        private bool ShouldDisplayBeacon(BrinolorBeaconBase t_Beacon)
        {
            // With no search text the term stays empty, and every string contains "", so the MAC
            // test always passes.
            string tSearchTerm = "";
            if (!string.IsNullOrEmpty(tbSearchBar.Text))
                tSearchTerm = tbSearchBar.Text.ToLower();

            // Matching ignores case: the term "ab" matches MAC "AB:12:…" or the name "Lab". A
            // checked battery box keeps only low batteries: with an alert level of 20, a beacon at
            // 35 is hidden and one at 10 is shown.
            if ((t_Beacon.MacAddress.ToLower().Contains(tSearchTerm) || (!string.IsNullOrEmpty(t_Beacon.Name) && t_Beacon.Name.ToLower().Contains(tSearchTerm))) &&
                    !(chBatteryFilter.Checked && t_Beacon.BatteryLvl >= Settings.BatteryLvlAlert))
            {
                // Names of the checked alert-script filters, read from each child's
                // BindingContext. The query is deferred, so Count and Contains below each run it
                // again.
                var filters = from x in this.lvFilters.Children
                              where ((x as ContentView).Content as CheckboxImageView).Checked
                              select (x.BindingContext as string);

                // A beacon passes when no filter is checked, when its sensor data has not been
                // downloaded yet (its alerts are still unknown, so it stays visible), or when one
                // of its alerts has a checked script name.
                if (filters.Count() == 0   || 
                    !(t_Beacon as BrinolorBeacon_v0_VM).ConnectionStack.HasDownloadedDataSensors ||
                    (t_Beacon as BrinolorBeacon_v0_VM).Alerts.Any(q => filters.Contains(q.ScriptName)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Mirrors changes in the full list into FiltredBeacons. Move and Replace leave the
        /// filtered list as it is.
        /// </summary>
        private void Beacons_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    // FiltredBeacons_CollectionChanged unhooks handlers only on Remove, so they
                    // are detached here before Clear.
                    foreach (var item in VM.FiltredBeacons)
                    {
                        item.PropertyChanged -= FiltredBeacon_PropertyChanged;
                    }
                    VM.FiltredBeacons.Clear();
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (BrinolorBeaconBase newItem in e.NewItems)
                    {
                        if (ShouldDisplayBeacon(newItem))
                        {
                            VM.FiltredBeacons.Add(newItem);
                        }
                    }
                    // The sort is queued once, after the whole batch has been added.
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        RefreshSort();
                    });
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (BrinolorBeaconBase oldItem in e.OldItems)
                    {
                        // Removed without filtering, since a beacon that is gone from the scan
                        // list must leave the view too.
                        VM.FiltredBeacons.Remove(oldItem);
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Move:
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Replace:
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Keeps FiltredBeacon_PropertyChanged attached to exactly the current members. Any other
        /// action, such as the Clear in a Reset, is ignored here, so code that clears the list
        /// detaches handlers itself.
        /// </summary>
        private void FiltredBeacons_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    foreach (BrinolorBeaconBase newItem in e.NewItems)
                    {
                        newItem.PropertyChanged += FiltredBeacon_PropertyChanged;
                    }
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    foreach (BrinolorBeaconBase oldItem in e.OldItems)
                    {
                        oldItem.PropertyChanged -= FiltredBeacon_PropertyChanged;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Only an Alerts change re-tests the filters. Other changes, such as RSSI, do not trigger
        /// a re-sort.
        /// </summary>
        private void FiltredBeacon_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(BrinolorBeacon_v0_VM.Alerts))
            {
                BrinolorBeaconBase tBeacon = (BrinolorBeaconBase)sender;
                if(!ShouldDisplayBeacon(tBeacon))
                {
                    // This removal raises Remove on FiltredBeacons, which unhooks this handler
                    // from the beacon.
                    VM.FiltredBeacons.Remove(tBeacon);
                }
                else
                {
                    // protoze muzu vyradit nebo splnit filtry az je jiz beacon pridany
                    RefreshSort();
                }
            }
        }

        #endregion

        #region Page Controlls/View logics

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }
        /// <summary>
        /// Stops the scan and drops any toolbar items the slide menu added. Scanning is not
        /// restarted on appearing; only pull-to-refresh or the scan button start it.
        /// </summary>
        protected override void OnDisappearing()
        {
            mManager.StopScanning();

            ToolbarItems.Clear();

            base.OnDisappearing();
        }

        /// <summary>
        /// Any filter checkbox toggle rebuilds the whole filtered list.
        /// </summary>
        private void FilterChecked_Changed(object sender, bool e)
        {
            RefreshFiltredBeacons();
        }

        /// <summary>
        /// A tap while the menu is open is ignored. Otherwise the tapped beacon becomes the menu's
        /// binding context before ShowMenu, which reads that context to build the toolbar.
        /// </summary>
        private void lvBeacons_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            try
            {
                if (this.SlideMenu.IsShown)
                {
                    return;
                }

                var tSelectedBeacon = e.Item as BrinolorBeaconBase;
                this.SlideMenu.BindingContext = tSelectedBeacon;

                // Pokud neni Naplnen seznam ConectionStack a Data nejasi v procesu zjistovani, zjisti data
                if(!(tSelectedBeacon as BrinolorBeacon_v0_VM).ConnectionStack.HasDownloadedDataSensors && (tSelectedBeacon as BrinolorBeacon_v0_VM).ConnectionStack.IsEmpty)
                    tSelectedBeacon.DownloadData();
                
                // Zobrazit SlideMenu
                this.ShowMenu();

                // Přidat funkci k vypnuti toolbar
                Action oldA = HideMenuAction;
                // Wraps the previous hide action: the wrapper clears the toolbar, puts the old
                // action back and calls it. Each wrapper runs once, and because taps on an open
                // menu return early, the chain does not grow across taps.
                HideMenuAction = () =>
                {
                    ToolbarItems.Clear();
                    HideMenuAction = oldA;
                    oldA();
                };

                // Scrolls the tapped row to the top of the list, animated.
                lvBeacons.ScrollTo(e.Item, ScrollToPosition.Start, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Declared with new, so only calls through a ScannerPage reference clear the toolbar. A
        /// call through a MenuContainerPage reference runs the base method alone.
        /// </summary>
        public new void HideMenu()
        {
            ToolbarItems.Clear();
            base.HideMenu();
        }

        /// <summary>
        /// Also declared with new. If the context is not a BrinolorBeacon_v0_VM, the method returns
        /// before base.ShowMenu and the menu stays hidden.
        /// </summary>
        public new void ShowMenu()
        {
            // muze se stat pri opetovnem zmacknuti na jiný beacon
            ToolbarItems.Clear();

            var beacon = this.SlideMenu.BindingContext as BrinolorBeacon_v0_VM;
            if (beacon == null)
                return;

            // Přidat funkci do toolbar
            ToolbarItems.Add(new ToolbarItem("", "btToolbarDownload", () =>
            {
                // Downloads only when nothing is queued on the beacon's connection stack;
                // otherwise the app's main page shows a busy alert. The beacon is the one captured
                // when the menu was shown.
                if (beacon.ConnectionStack.IsEmpty)
                {
                    beacon.DownloadData();
                }
                else
                {
                    Application.Current.MainPage.DisplayAlert(Translation.GetString("dlg_BeaconIsAlreadyProcessing_Title"), Translation.GetString("dlg_BeaconIsAlreadyProcessing_Msg"), Translation.GetString("dlg_BeaconIsAlreadyProcessing_Ok"));
                }
            }));

            base.ShowMenu();
        }
        #endregion
        #region Orientation
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Only records the new size. Layout changes come from the orientation messages, not
            // from size changes.
            if (width != this.width || height != this.height)
            {
                this.width = width;
                this.height = height;
            }
        }

        private void tbSearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Saved on every edit so the constructor can restore it.
            Settings.ScannerPage_tbSearchBox_Text = tbSearchBar.Text;
            RefreshFiltredBeacons();
        }

        /// <summary>
        /// Projde seznam naskenovanych beaocnu a pokusi se aktualizovat seznam filtrovanych
        /// </summary>
        private void RefreshFiltredBeacons()
        {
            // odebrani nevyuzitych
            foreach (var item in VM.FiltredBeacons.Where(q => !ShouldDisplayBeacon(q)).ToArray())
            {
                // The ToArray snapshot lets items be removed while looping. Each removal also
                // unhooks the item's handler through FiltredBeacons_CollectionChanged.
                VM.FiltredBeacons.Remove(item);
            }

            // pridani z nalezenych do view source
            foreach (var item in VM.BeaconsManagerVM.Beacons.Where(q => ShouldDisplayBeacon(q)).ToArray())
            {
                // Beacons already shown also pass the filter, so this check prevents duplicates.
                // New items go to the end until RefreshSort reorders them.
                if (!VM.FiltredBeacons.Contains(item))
                {
                    VM.FiltredBeacons.Add(item);
                }
            }

            RefreshSort();
        }

        /// <summary>
        /// Posted to the main thread, so the reorder runs on the UI thread whichever thread calls
        /// it.
        /// </summary>
        private void RefreshSort()
        {
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // Seradit seznam 1. s daty 2. dle RSSI
                VM.FiltredBeacons.Sort((x, y) => Comparer<bool>.Default.Compare((x as BrinolorBeacon_v0_VM).ConnectionStack.HasDownloadedDataSensors, (y as BrinolorBeacon_v0_VM).ConnectionStack.HasDownloadedDataSensors) * -1000 + Comparer<int>.Default.Compare(x.RSSI, y.RSSI) * -1);
            });
        }

        #endregion
        #region Functions
        private void btScan_Clicked(object sender, EventArgs e)
        {
            // Toggles: stops a running scan, otherwise starts one.
            if (VM.BeaconsManagerVM.IsScanning)
            {
                mManager.StopScanning();
            }
            else
            {
                StartScanning();
            }
        }

        /// <summary>
        /// Requests data from each listed beacon whose connection stack is empty, 200 ms apart; ten
        /// beacons take about 2 s.
        /// </summary>
        private async void btDownload_Clicked(object sender, EventArgs e)
        {
            // A copy, since scanning and sorting change the list during the pauses below.
            foreach (var item in VM.FiltredBeacons.ToArray())
            {
                // Pokud neni Naplnen seznam ConectionStack a data nejde v procesu zjistovani, zjisti data
                if ((item as BrinolorBeacon_v0_VM).ConnectionStack.IsEmpty)
                    item.DownloadData();

                await Task.Delay(200);
            }
        }
        #endregion
        #region Implementace ExitApp

        /// <summary>
        /// Always returns true, so the system never handles Back itself. An open menu closes.
        /// Otherwise a confirmation dialog opens; when accept is chosen, the continuation,
        /// scheduled on the UI context, finishes the activity's task affinity and kills the
        /// process.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (this.SlideMenu.IsShown)
                this.HideMenu();
            else
            {
                DisplayAlert(Translation.GetString("dlg_App_Exit_Title"), Translation.GetString("dlg_App_Exit_Msg"), Translation.GetString("dlg_App_Exit_Ok"), Translation.GetString("dlg_App_Exit_Cancel")).ContinueWith(q => { if (q.Result) {  (Xamarin.Forms.Forms.Context as Android.App.Activity).FinishAffinity(); Android.OS.Process.KillProcess(Android.OS.Process.MyPid()); }  }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            return true;
        }
        #endregion
    }
}
