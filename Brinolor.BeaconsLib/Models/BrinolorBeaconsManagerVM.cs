/*
 * Holds view-model state for beacon discovery: whether a scan is running and an observable list of
 * beacons. A second small class pairs an action with a callback name, and both values are fixed at
 * construction.
 */
using Brinolor.BeaconsLib.Models;

namespace Brinolor.BeaconsLib.Models
{
    public  class BrinolorBeaconsManagerVM : BaseViewModel
    {
        #region fields

        private bool mIsScanning;

        #endregion fields
        #region constructors
        public BrinolorBeaconsManagerVM()
        {
            Beacons = new ObservableCollectionEx<BrinolorBeaconBase>();
        }
        #endregion constructors
        #region properties

        public bool IsScanning
        {
            get { return mIsScanning; }
            set { Set(ref mIsScanning, value); }
        }

        /// <summary>
        /// The list is created once in the constructor and its setter is private, so callers change
        /// its contents, not the instance.
        /// </summary>
        public ObservableCollectionEx<BrinolorBeaconBase> Beacons
        {
            get;
            private set;
        }
        #endregion properties
    }

    /// <summary>
    /// Neither value can change after construction.
    /// </summary>
    public class UnhandledCallbackVM
    {
        #region constructors

        public UnhandledCallbackVM(ActionBase t_CurrentAction, string t_lp_CallbackName)
        {
            CurrentAction = t_CurrentAction;
            CallbackName = t_lp_CallbackName;
        }
       
        #endregion constructors
        #region properties

        public ActionBase CurrentAction { get; private set; }
        public string CallbackName { get; private set; }
        #endregion properties
    }
}
