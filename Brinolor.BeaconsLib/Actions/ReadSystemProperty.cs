/*
 * Reads one standard system string, such as model number or serial, from a connected beacon, in
 * two steps. Execute starts the native read and a timeout. The result comes back later through
 * OnCharacteristicRead, which stops the timeout, decodes the bytes as UTF-8 into the matching
 * mBeacon field and reports Success. Any failure at either step is reported through Error.
 */
using System;
using System.Linq;

namespace Brinolor.BeaconsLib.Actions
{

  public enum en_SystemsProperties
  {
    ModelNumber,
    SerialNumber,
    HardwareRevision,
    FirmwareRevision,
  }

  public class ReadSystemProperty : ActionBase
  {



    #region PropertiesUUIDs
    /// <summary>
    /// The four UUIDs are Bluetooth SIG base-UUID forms of the standard Device Information
    /// characteristics; each enum member has exactly one entry, so the indexer lookups below cannot
    /// miss.
    /// </summary>
    static ReadSystemProperty()
    {
      PropertiesUUIDs = new System.Collections.Generic.Dictionary<en_SystemsProperties, string>();
      PropertiesUUIDs.Add(
        en_SystemsProperties.ModelNumber,
        "00002A24-0000-1000-8000-00805F9B34FB" );
      PropertiesUUIDs.Add(
        en_SystemsProperties.SerialNumber,
        "00002A25-0000-1000-8000-00805F9B34FB" );
      PropertiesUUIDs.Add(
        en_SystemsProperties.HardwareRevision,
        "00002A27-0000-1000-8000-00805F9B34FB" );
      PropertiesUUIDs.Add(
        en_SystemsProperties.FirmwareRevision,
        "00002A26-0000-1000-8000-00805F9B34FB" );
    }
    static System.Collections.Generic.Dictionary<
      en_SystemsProperties, string> PropertiesUUIDs;
    #endregion


    public ReadSystemProperty(
      BLEConnectionStack t_Stack, NativeInterfaces.IBLEManager t_Manager,
      en_SystemsProperties t_Property )
      : base( t_Stack, t_Manager )
    {
      PropertyID = t_Property;
    }
    public en_SystemsProperties PropertyID { get; private set; }

    public override void Execute()
    {
      // The read is issued only while the device reports Connected; in any other state the action
      // asks the base class for a connection.
      if ( mManager.GetDeviceConnectionState( mBeacon.MacAddress ) == (int)en_ConnectionState.Connected )
      {
        // The timeout is started before the native call, so a reply that never arrives still ends
        // the action.
        StartTimeout();
        int n_Result = mManager.ReadSystemCharacteristic(
          mBeacon.MacAddress,
          PropertiesUUIDs[ PropertyID ] );
        if ( n_Result != BrinolorBeaconsManager.NoError )
        {
          Error( new ActionNativeMethodCallErrorArgs( "ReadSystemCharacteristic", n_Result ) );
          return;
        }
      }
      else NeedConnect();
    }


    public override void OnCharacteristicRead( string t_lp_CharacteristicUUID, int t_n_Status )
    {
      // This matches any of the four system UUIDs, ignoring case, not only PropertyID, so a
      // completion for another system property also finishes this action and fills that property's
      // field; unrelated UUIDs go to the base handler.
      if ( PropertiesUUIDs.Values.FirstOrDefault(
        q => string.Equals( t_lp_CharacteristicUUID, q, StringComparison.CurrentCultureIgnoreCase ) ) != null )
      {
        if ( t_n_Status == BrinolorBeaconsManager.NoError )
        {
          StopTimeout();
          // The enum key is found again from the callback's UUID rather than taken from
          // PropertyID, for the same reason.
          var PropertyType = PropertiesUUIDs.First(
            q => string.Equals( t_lp_CharacteristicUUID,
              q.Value, StringComparison.CurrentCultureIgnoreCase ) )
            .Key;
          var bytes = mManager.GetSystemCharacteristicValue( mBeacon.MacAddress,
            PropertiesUUIDs[ PropertyType ] );
          string str = System.Text.Encoding.UTF8.GetString(
            bytes, 0, bytes.Length );
          switch ( PropertyType )
          {
            case en_SystemsProperties.ModelNumber:
              mBeacon.ModelNumber = str; break;
            case en_SystemsProperties.SerialNumber:
              mBeacon.SerialNumber = str; break;
            case en_SystemsProperties.HardwareRevision:
              mBeacon.HardwareRevision = str; break;
            case en_SystemsProperties.FirmwareRevision:
              mBeacon.FirmwareRevision = str; break;
            // Reachable only if en_SystemsProperties gains a member that also has a UUID entry but
            // no case here.
            default: throw new NotImplementedException( PropertyType.ToString() );
          }
          Success();
          return;
        }
        // A non-zero GATT status ends the action with that status; StopTimeout is not called on
        // this path.
        Error( new ActionGattErrorArgs( t_n_Status ) );
        return;
      }
      base.OnCharacteristicRead( t_lp_CharacteristicUUID, t_n_Status );
    }

  }

}
