/*
 * Declares what a platform BLE layer offers: adding and removing listeners, scanning, and
 * per-device GATT operations. Devices are named by address string and characteristics by UUID
 * string. Most operations return an int, and events arrive through the IBLEManagerCallbacks
 * listeners given to AddCallback.
 */
namespace Brinolor.BeaconsLib.NativeInterfaces
{
	public interface IBLEManager
	{
		//Management and callback propagation
		void AddCallback(IBLEManagerCallbacks t_Callback);
		void RemoveCallback(IBLEManagerCallbacks t_Callback);
		string [] GetSystemConnectedDevices();

		//Scanning
		int StartScanning ();
		int StopScanning  ();

		//GATT ops
		int RequestMTU               (string t_lp_Address, int t_n_Value);
		int GetDeviceConnectionState (string t_lp_Address);
		int DiscoverServices         (string t_lp_Address);
		int Connect                  (string t_lp_Address);
		int Disconnect               (string t_lp_Address);
		int ReadCharacteristic		 (string t_lp_Address, string t_lp_UUID);
		int ReadSystemCharacteristic (string t_lp_Address, string t_lp_UUID);
		int WriteCharacteristic		 (string t_lp_Address, string t_lp_UUID, byte [] t_Value);
		int SetCharacteristicNotification (string t_lp_Address, string t_lp_UUID, bool t_bl_Enable);

		/// <summary>
		/// Takes the same address and UUID pair as the read calls; the read and change callbacks
		/// carry no value bytes of their own.
		/// </summary>
		byte[] GetCharacteristicValue       (string t_lp_Address, string t_lp_UUID);
		byte[] GetSystemCharacteristicValue (string t_lp_Address, string t_lp_UUID);

		bool ContainsBrinolorService (string t_lp_Address);
	};
}
