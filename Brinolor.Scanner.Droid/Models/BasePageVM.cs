using Brinolor.BeaconsLib;
using Brinolor.BeaconsLib.Models;

namespace Brinolor.Scanner.Models
{
    /// <summary>
    /// Base for pages. Each instance captures the manager view model that the app holds at the time
    /// of construction.
    /// </summary>
    public class BasePageVM : BaseViewModel
    {
        private BrinolorBeaconsManagerVM mBeaconsManagerVM;

        public BasePageVM()
        {
            // Reads App.BrinolorBeaconsManager when the object is created. A page built before
            // that exists, or after it is replaced, keeps the old reference until the property is
            // set again.
            mBeaconsManagerVM = App.BrinolorBeaconsManager.VM;
        }

        public BrinolorBeaconsManagerVM BeaconsManagerVM
        {
            get { return mBeaconsManagerVM; }
            set { Set(() => BeaconsManagerVM, ref mBeaconsManagerVM, value); }
        }
    }
}
