/*
 * Replaces the Android renderer for every Xamarin.Forms Entry and changes the IME options once the
 * native control exists.
 */
using Android.Views.InputMethods;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

[assembly: ExportRenderer(typeof(Entry), typeof(Renderers.EntryRender))]

namespace Renderers
{
    public class EntryRender : EntryRenderer
    {
        protected override void OnElementChanged(ElementChangedEventArgs<Entry> e)
        {
            base.OnElementChanged(e);
            if (Control != null)
            {
                //keeps the keyboard from switching to fullscreen extract mode
                Control.ImeOptions = (ImeAction)ImeFlags.NoExtractUi;
            }
        }
    }
}
