/*
 * Lists the events a BLE manager hands to its listeners, one method for each scan result, GATT
 * operation result or state change. Every event names the device by address, and most also pass an
 * int status.
 */
namespace Brinolor.BeaconsLib.NativeInterfaces
{
	public interface IBLEManagerCallbacks
	{
		void OnDeviceScanned                (string t_lp_Address, int t_n_RSSI, byte [] t_ScanRecord);
		void OnServicesDiscovered           (string t_lp_Address,                      int t_n_Status);
		void OnMtuChanged                   (string t_lp_Address,        int t_n_MTU , int t_n_Status);
		void OnDescriptorWrite              (string t_lp_Address, string t_lp_CharacteristicUUID, string t_lp_DescriptorUUID,  int t_n_Status);
		void OnDescriptorRead               (string t_lp_Address, string t_lp_CharacteristicUUID, string t_lp_DescriptorUUID,  int t_n_Status);
		/// <summary>
		/// This is the only event that carries a new-state value in addition to a status.
		/// </summary>
		void OnConnectionStateChange        (string t_lp_Address, int t_n_Status, int t_n_NewStatus);
		void OnCharacteristicWrite          (string t_lp_Address, string t_lp_CharacteristicUUID, int t_n_Status);
		void OnCharacteristicChanged        (string t_lp_Address, string t_lp_CharacteristicUUID);
		void OnCharacteristicRead           (string t_lp_Address, string t_lp_CharacteristicUUID, int t_n_Status);
	}
}
