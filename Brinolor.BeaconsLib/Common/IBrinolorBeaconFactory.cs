/*
 * Asynchronously builds a beacon object from a device address and manager.
 */
using System.Threading.Tasks;

namespace Brinolor.BeaconsLib.Common
{
  public interface IBrinolorBeaconFactory
  {
    Task<BrinolorBeaconBase> CreateBeacon( string t_lp_Address, BrinolorBeaconsManager t_Manager );
  }

}
