/*
 * Adds a loading flag to the beacon page model; IsLoading notifies bindings through Set, and the
 * constructor adds nothing.
 */
using Brinolor.BeaconsLib.Sensors;

namespace Brinolor.Scanner.Models.Pages
{
    public class AlertsPageVM : BeaconBasePageVM
    {
        private bool mIsLoading;
        public AlertsPageVM()
        {
        }

        public bool IsLoading
        {
            get { return mIsLoading; }
            set { Set(() => IsLoading, ref mIsLoading, value); }
        }
    }
}
