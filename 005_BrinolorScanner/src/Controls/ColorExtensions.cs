namespace Brinolor.Scanner.Controls
{
    public static class ColorExtensions
    {
        /// <summary>
        /// #AARRGGBB text, as OxyColor.Parse reads it.
        /// </summary>
        public static string ToHex(Xamarin.Forms.Color color)
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}",
                (int)(color.A * 255), (int)(color.R * 255), (int)(color.G * 255), (int)(color.B * 255));
        }
    }
}
