/*
 * Backs the scanner page with a filtered beacon list, a list of alert script names, the shared
 * settings object and a notifying refresh flag.
 */
using Brinolor.BeaconsLib;

namespace Brinolor.Scanner.Models.Pages
{
    public class ScannerPageVM : BasePageVM
    {
        public ScannerPageVM()
        {
            FiltredBeacons = new ObservableCollectionEx<BrinolorBeaconBase>();

            AlertsScripts = new ObservableCollectionEx<string>();
            // Fixed literals, not derived from types; renaming a script class does not update this
            // list.
            AlertsScripts.Add("HumidityScriptAlert");
            AlertsScripts.Add("TemperatureScriptAlert");
            // Uses the shared instance rather than a new one, so this page sees the same values
            // and notifications as every other user of Static.
            Settings = SettingsVM.Static;
        }

        public ObservableCollectionEx<BrinolorBeaconBase> FiltredBeacons { get; private set; }

        public ObservableCollectionEx<string> AlertsScripts { get; private set; }

        public SettingsVM Settings { get; private set; }

        private bool mIsRefreshingListView;
        public bool IsRefreshingListView
        {
            get { return mIsRefreshingListView; }
            set { Set(() => IsRefreshingListView, ref mIsRefreshingListView, value); }
        }
    }
}
