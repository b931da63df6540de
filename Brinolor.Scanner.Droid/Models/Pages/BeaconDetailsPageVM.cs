/*
 * Groups three child page models (alerts, general and readings) under one beacon page, each
 * exposed as a property that notifies through Set. None of them is created here, so each stays
 * null until assigned, and assigning a child does not copy this page's Beacon into it.
 */
using Brinolor.BeaconsLib;
using Brinolor.BeaconsLib.Models;

namespace Brinolor.Scanner.Models.Pages
{
    public class BeaconDetailsPageVM : BeaconBasePageVM
    {
        private AlertsPageVM mAlertsPageVM;
        public AlertsPageVM AlertsPageVM
        {
            get { return mAlertsPageVM; }
            set { Set(() => AlertsPageVM, ref mAlertsPageVM, value); }
        }

        private GeneralPageVM mGeneralPageVM;
        public GeneralPageVM GeneralPageVM
        {
            get { return mGeneralPageVM; }
            set { Set(() => GeneralPageVM, ref mGeneralPageVM, value); }
        }

        private ReadingsPageVM mReadingsPageVM;
        public ReadingsPageVM ReadingsPageVM
        {
            get { return mReadingsPageVM; }
            set { Set(() => ReadingsPageVM, ref mReadingsPageVM, value); }
        }
    }
}
