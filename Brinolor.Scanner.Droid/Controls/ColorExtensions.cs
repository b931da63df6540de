namespace Brinolor.Scanner.Controls
{
    public static class ColorExtensions
    {
        /// <summary>
        /// #AARRGGBB text, as OxyColor.Parse reads it.
        /// </summary>
        public static string ToHex(Xamarin.Forms.Color color)
        {
            return color.ToHex();
        }
    }
}
