/*
 * Confirms that a beacon offers the Brinolor service. Execute starts a timeout and requests GATT
 * service discovery on a connected device, or asks for a connection first, and
 * OnServicesDiscovered turns the result into Success or one of two errors.
 */
using Brinolor.BeaconsLib.NativeInterfaces;

namespace Brinolor.BeaconsLib.Actions
{
    /// <summary>
    /// Reported when discovery itself succeeds but the device lacks the Brinolor service.
    /// </summary>
    public class NotFoundBrinolorServiceErrorArgs: ActionErrorArgsBase
    {
        public NotFoundBrinolorServiceErrorArgs() : base()
        {

        }
    }

    /// <summary>
    /// Action that runs service discovery and succeeds only if the Brinolor service is present.
    /// </summary>
    public class DiscoverServices : ActionBase
    {
        public DiscoverServices(BLEConnectionStack t_Stack, IBLEManager t_Manager) : base(t_Stack, t_Manager)
        {
        }

        public override void Execute()
        {
            if (mManager.GetDeviceConnectionState(mBeacon.MacAddress) == BluetoothProfileState.Connected)
            {
                StartTimeout();
                
                // The discovery result arrives later through OnServicesDiscovered; a nonzero
                // immediate return code ends the action at once.
                var lnError = mManager.DiscoverServices(mBeacon.MacAddress);
                
                if (lnError != BrinolorBeaconsManager.NoError)
                {
                    Error(new ActionNativeMethodCallErrorArgs("DiscoverServices", lnError));
                    return;
                }
            }
            else
	        {
                NeedConnect();
            }
        }

        public override void OnServicesDiscovered(int t_n_Status)
        {
            //! NativeGattConstants.GATT_SUCCESS

            if (t_n_Status == BrinolorBeaconsManager.NoError)
            {
                // A GATT success status alone is not enough; the device must also expose the
                // Brinolor service.
                if (mManager.ContainsBrinolorService(mBeacon.MacAddress))
                {
                    Success();
                    return;
                }

                Error(new NotFoundBrinolorServiceErrorArgs());
                return;
            }
            
            // A failed discovery status is reported with its raw GATT status code.
            Error(new ActionGattErrorArgs(t_n_Status));
        }
    }
}
