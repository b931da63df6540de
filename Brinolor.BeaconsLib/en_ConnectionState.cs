/*
 * Member order sets the values that are compared as ints; Connected is 2.
 */
namespace Brinolor.BeaconsLib
{

  public enum en_ConnectionState
  {
    Disconnected,
    Connecting,
    Connected,
    Disconnecting,
    TryConnect,
    TryDisconnect,
  }
}
