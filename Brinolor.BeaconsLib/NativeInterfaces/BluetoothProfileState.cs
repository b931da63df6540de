/*
 * Integer link-state codes; BLEManagerCore moves a beacon from Connecting to Connected or
 * Disconnected, and from Disconnecting to Disconnected.
 */
namespace Brinolor.BeaconsLib.NativeInterfaces
{
	/// <summary>
	/// Values of IBLEManager.GetDeviceConnectionState.
	/// </summary>
	public static class BluetoothProfileState
	{
		public const int Disconnected = 0;
		public const int Connecting = 1;
		public const int Connected = 2;
		public const int Disconnecting = 3;
	}
}
