/*
 * Holds the exception raised while processing downloaded sensor data, and its ToString shows that
 * exception's message inside a fixed "Processing exception" wrapper.
 */
namespace Brinolor.BeaconsLib.Actions
{

  public class DownloadData_Sensors_ProcessingErrorArgs : ActionErrorArgsBase
  {
    public DownloadData_Sensors_ProcessingErrorArgs( System.Exception t_Exception )
    {
      Exception = t_Exception;
    }
    public System.Exception Exception { get; private set; }

    public override string ToString()
    {
      return
        "Processing exception ( " +
        Exception.Message.ToStringSafe( "(null)" ) +
        " )";
    }

  }

}
