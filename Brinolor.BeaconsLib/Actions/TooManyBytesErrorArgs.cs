namespace Brinolor.BeaconsLib.Actions
{

  /// <summary>
  /// Carries no data; the type alone identifies the error.
  /// </summary>
  public class TooManyBytesErrorArgs : ActionErrorArgsBase
  {

    public TooManyBytesErrorArgs()
    {
    }

  }
}
