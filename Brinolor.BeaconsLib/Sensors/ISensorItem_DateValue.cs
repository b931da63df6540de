/*
 * Read-only pairing of a float sensor value with its timestamp.
 */
using System;

namespace Brinolor.BeaconsLib.Sensors
{
  public interface ISensorItem_DateValue
  {
    float Value { get; }
    DateTime Date { get; }
  }

}
