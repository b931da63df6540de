/*
 * Shows one beacon's details as three tabs (alerts, readings, general), each fed its own part of a
 * single view model. Whenever a tab is shown, it is told it is active, and the tab shown before it
 * is told it no longer is. Tab changes reuse OnAppearing so that this activation step runs both on
 * first display and on each switch.
 */
using Plugin.Badge.Abstractions;
using Brinolor.BeaconsLib;
using Brinolor.BeaconsLib.Models;
using Brinolor.BeaconsLib.Models.ViewModels;
using Brinolor.Scanner.Models.Pages;
using XLabs.Forms.Controls;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Pages
{
	public partial class BeaconDetailsPage : ExtendedTabbedPage
	{

		#region Fields

		/// <summary>
		/// The tab that last received Active(true). It is kept so it can be deactivated on the next
		/// switch, and it is null when the current tab does not implement IActivatePage.
		/// </summary>
		private IActivatePage _lastActivePage;
		private BrinolorBeaconsManager mManager;
		private AlertsPage pageAlerts;
		private GeneralPage pageGeneral;
		private GeneralPage pageExports;
		private ReadingsPage pageReadings;

		#endregion

		#region Properties

		public BeaconDetailsPageVM VM { get; private set; }

		#endregion

		#region Constructor

		public BeaconDetailsPage()
		{
			InitializeComponent();

			mManager = App.BrinolorBeaconsManager;

			SwipeEnabled = false;

			pageAlerts = new AlertsPage() { Icon = "tabAlerts.png", Title = Translation.GetString("AlertsPage_Title", null) };
			pageGeneral = new GeneralPage() { Icon = "tabGeneral.png", Title = Translation.GetString("GeneralPage_Title", null) };
			pageReadings = new ReadingsPage() { Icon = "tabReadings.png", Title = Translation.GetString("ReadingsPage_Title", null) };
			Children.Add(pageAlerts);
			Children.Add(pageReadings);
			Children.Add(pageGeneral);
		}

		#endregion

		#region Methods

		protected override void OnCurrentPageChanged()
		{
			base.OnCurrentPageChanged();

			// Deactivates the tab shown before the switch; OnAppearing then activates the new
			// CurrentPage.
			_lastActivePage?.Active(false);

			OnAppearing();
		}

		private void BeaconDetailsPage_CurrentPageChanged(object sender, System.EventArgs e)
		{
			_lastActivePage?.Active(false);

			OnAppearing();
		}

		protected override void OnAppearing()
		{
			_lastActivePage = CurrentPage as IActivatePage;

			_lastActivePage?.Active(true);
		}

		/// <summary>
		/// The tab pages already exist from the constructor, so this only forwards each tab's
		/// sub-view-model; t_VM must not be null.
		/// </summary>
		public void SetVM(BeaconDetailsPageVM t_VM)
		{
			VM = t_VM;

			pageAlerts.SetVM(t_VM.AlertsPageVM);
			pageGeneral.SetVM(t_VM.GeneralPageVM);
			pageReadings.SetVM(t_VM.ReadingsPageVM);
		}

		private void btDownloadData_Clicked(object sender, System.EventArgs e)
		{
			// Assumes the beacon is a BrinolorBeacon_v0_VM; a download starts only when its
			// connection stack is empty.
			if ((VM.Beacon as BrinolorBeacon_v0_VM).ConnectionStack.IsEmpty)
			{
				VM.Beacon.DownloadData();
			}
			else
			{
				DisplayAlert(Translation.GetString("dlg_BeaconIsAlreadyProcessing_Title", null), Translation.GetString("dlg_BeaconIsAlreadyProcessing_Msg", null), Translation.GetString("dlg_BeaconIsAlreadyProcessing_Ok", null));
			}
		}

		#endregion
	}
}
