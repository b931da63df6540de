// Stand-in for FFImageLoading.Forms' CachedImage (an Image) and its Android renderer's Init (nothing to set up).
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
    }
}

namespace FFImageLoading.Forms.Droid
{
    public static class CachedImageRenderer
    {
        public static void Init()
        {
        }
    }
}
