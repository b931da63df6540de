/*
 * Kinds of measurement that a sensor reading can stand for.
 */
namespace Brinolor.BeaconsLib.Sensors
{
  public enum en_SensorsTypes
  {
    Humidity,
    Temperature,
    Lux,
    Debug,
    Pressure,
    Acceleromet,
    MagneticField,
    Warning,
  }
}
