/*
 * Sensor parts a beacon can carry, with None as the zero value.
 */
namespace Brinolor.BeaconsLib
{
  public enum en_BeaconsSensors
  {
    None,
    HDC1010_Temperature,
    HDC1010_Humidity,
    BPW34S_Photodiode,
    LIS2DH_Accelleromet,
    LPS22HB_Pressure,
    SL353_MagneticField,
    Warning,
  }
}
