/*
 * Error arguments for input that is short of bytes; the byte difference passed in is kept, but
 * ToString shows only a fixed text.
 */
namespace Brinolor.BeaconsLib.Actions
{

  public class NotEnoughtBytesErrorArgs : ActionErrorArgsBase
  {

    public NotEnoughtBytesErrorArgs( int t_n_BytesDifference )
    {
      BytesDifference = t_n_BytesDifference;
    }
    public int BytesDifference { get; private set; }

    public override string ToString()
    {
      return
        "Not enought bytes";
    }

  }
}
