/*
 * Writes one setting to a BrinolorBeacon_v0 by sending a module ID, a property ID and raw value
 * bytes to the beacon's setting-writer characteristic. Execute builds the payload, starts a
 * timeout and starts the native write. Completion arrives through OnCharacteristicWrite, which
 * reports Success or a GATT error. The constructor rejects any other beacon type, so the later
 * casts can assume v0.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brinolor.BeaconsLib.Actions
{
  public class WriteSettingProperty : ActionBase
  {
    public WriteSettingProperty(
      BLEConnectionStack t_Stack, NativeInterfaces.IBLEManager t_Manager,
      byte t_n_ModuleID, byte t_n_PropertyID,
      byte[] t_ValueBytes )
      : base( t_Stack, t_Manager )
    {
      ModuleID = t_n_ModuleID;
      PropertyID = t_n_PropertyID;
      ValueBytes = t_ValueBytes;
      // mBeacon is set by the base constructor. This check is what keeps the later casts to
      // BrinolorBeacon_v0 from yielding null.
      if ( !( mBeacon is Beacons.BrinolorBeacon_v0 ) )
        throw new NotSupportedException( "mBeacon must be BrinolorBeacon_v0" );
    }
    public byte ModuleID { get; private set; }
    public byte PropertyID { get; private set; }
    public byte[] ValueBytes { get; private set; }


    public override string ToString()
    {
      return base.ToString();
    }

    /// <summary>
    /// If the device is not Connected, no write is attempted and the base class is asked to
    /// connect.
    /// </summary>
    public override void Execute()
    {
      if ( mManager.GetDeviceConnectionState( mBeacon.MacAddress ) == (int)en_ConnectionState.Connected )
      {
        StartTimeout();
        // The payload is the two ID bytes followed by the value: module 3, property 1 and value {
        // 0x10, 0x20 } give { 3, 1, 0x10, 0x20 }; a null ValueBytes makes AddRange throw.
        List<byte> bytes = new byte[] { ModuleID, PropertyID }.ToList();
        bytes.AddRange( ValueBytes );
        int nResult = mManager.WriteCharacteristic(
          mBeacon.MacAddress,
          ( mBeacon as Beacons.BrinolorBeacon_v0 ).UUID_SettingWriter,
          bytes.ToArray() );
        if ( nResult != BrinolorBeaconsManager.NoError )
        {
          Error( new ActionNativeMethodCallErrorArgs( "WriteCharacteristic", nResult ) );
          return;
        }
      }
      else NeedConnect();
    }


    public override void OnCharacteristicWrite( string t_lp_CharacteristicUUID, int t_n_Status )
    {
      // Write callbacks for any other characteristic are ignored here and are not passed to the
      // base class.
      if ( string.Equals( t_lp_CharacteristicUUID,
        ( mBeacon as Beacons.BrinolorBeacon_v0 ).UUID_SettingWriter,
        StringComparison.CurrentCultureIgnoreCase ) )
      {
        if ( t_n_Status == BrinolorBeaconsManager.NoError )
        {
          Success();
          return;
        }
        Error( new ActionGattErrorArgs( t_n_Status ) );
      }
    }
  }

}
