/*
 * Every IBLEManagerCallbacks member gets a virtual, empty body, so a subclass overrides only the
 * events it needs and the rest are ignored. Because the base bodies do nothing, an override may
 * call or skip the base method with the same effect.
 */
using Brinolor.BeaconsLib.NativeInterfaces;

namespace Brinolor.BeaconsLib
{
	/// <summary>
	/// A basic implementation of IBLEManagerCallbacks, with empty method bodies.
	/// </summary>
	public class BLEManagerCallbackBase : IBLEManagerCallbacks
	{
		#region IBLEManagerCallbacks implementation

		/// <summary>
		/// Receives each scan result with its RSSI and raw scan record bytes; the default discards
		/// them.
		/// </summary>
		public virtual void OnDeviceScanned (string t_lp_Address, int t_n_RSSI, byte[] t_ScanRecord)
		{
		}

		public virtual void OnServicesDiscovered (string t_lp_Address, int t_n_Status)
		{
		}

		public virtual void OnMtuChanged (string t_lp_Address, int t_n_MTU, int t_n_Status)
		{
		}

		public virtual void OnDescriptorWrite (string t_lp_Address, string t_lp_CharacteristicUUID, string t_lp_DescriptorUUID, int t_n_Status)
		{
		}

		public virtual void OnDescriptorRead (string t_lp_Address, string t_lp_CharacteristicUUID, string t_lp_DescriptorUUID, int t_n_Status)
		{
		}

		public virtual void OnConnectionStateChange (string t_lp_Address, int t_n_Status, int t_n_NewStatus)
		{
		}

		public virtual void OnCharacteristicWrite (string t_lp_Address, string t_lp_CharacteristicUUID, int t_n_Status)
		{
		}

		/// <summary>
		/// Unlike the read and write callbacks, this one gets no status, only the address and
		/// characteristic UUID.
		/// </summary>
		public virtual void OnCharacteristicChanged (string t_lp_Address, string t_lp_CharacteristicUUID)
		{
		}

		public virtual void OnCharacteristicRead (string t_lp_Address, string t_lp_CharacteristicUUID, int t_n_Status)
		{
		}

		#endregion
	}
}
