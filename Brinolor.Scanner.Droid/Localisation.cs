namespace Brinolor.Scanner
{
    /// <summary>
    /// Imported with using static by ExportsCommon; holds no members.
    /// </summary>
    public static class Localisation
    {
    }
}
