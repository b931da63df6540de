/*
 * Extends the base page model, which already holds the beacons manager, with one Beacon property
 * that notifies through Set.
 */
using Brinolor.BeaconsLib;
using Brinolor.BeaconsLib.Models;

namespace Brinolor.Scanner.Models
{
    public class BeaconBasePageVM : BasePageVM
    {
        private BrinolorBeaconBase mBeacon;

        public BrinolorBeaconBase Beacon
        {
            get { return mBeacon; }
            set { Set(() => Beacon, ref mBeacon, value); }
        }
    }
}
