/*
 * Presents a beacon's readings as rows that pair a sensor reading with an alert flag and a unit,
 * plus loading and recreating flags that notify through Set. Readings is created once and never
 * replaced.
 */
using Brinolor.BeaconsLib.Sensors;

namespace Brinolor.Scanner.Models.Pages
{
    public class ReadingsPageVM : BeaconBasePageVM
    {
        /// <summary>
        /// A plain row with no change notification, so editing a row's fields after it is shown
        /// does not refresh bound views.
        /// </summary>
        public class DSReadingVM
        {
            public bool HasAlert { get; set; }

            public SensorDataBaseVM Reading { get; set; }

            public string Unit { get; internal set; }
        }
        private bool mIsRecreating;
        private bool mIsLoading;

        public ReadingsPageVM() : base()
        {
            Readings = new ObservableCollectionEx<DSReadingVM>();
        }

        public bool IsRecreating
        {
            get { return mIsRecreating; }
            set { Set(() => IsRecreating, ref mIsRecreating, value); }
        }

        public ObservableCollectionEx<DSReadingVM> Readings { get; private set; }

        public bool IsLoading
        {
            get { return mIsLoading; }
            set { Set(() => IsLoading, ref mIsLoading, value); }
        }
    }
}
