/*
 * Holds the exception raised when configuration bytes are rejected; ToString puts the exception's
 * message in quotes after a fixed label.
 */
namespace Brinolor.BeaconsLib.Actions
{
  public class IncorrectConfigBytesErrorArgs : ActionErrorArgsBase
  {
    public IncorrectConfigBytesErrorArgs( System.Exception t_Exception )
    {
      Exception = t_Exception;
    }
    public System.Exception Exception { get; private set; }
    public override string ToString()
    {
      return
        "IncorrectConfigBytes \"" + Exception.Message + "\"";
    }
  }

}
