/*
 * Beacon generations, with None as the default zero value.
 */
namespace Brinolor.BeaconsLib
{
  public enum en_BeaconsVersions
  {
    None,
    Version0,
    Version1,

  }
}
