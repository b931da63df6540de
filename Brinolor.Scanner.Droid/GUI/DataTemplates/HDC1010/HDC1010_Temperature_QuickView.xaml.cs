/*
 * Code-behind for a Xamarin.Forms view whose layout comes from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brinolor.Scanner.GUI.DataTemplates.HDC1010
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HDC1010_Temperature_QuickView : ContentView
	{
		public HDC1010_Temperature_QuickView ()
		{
			// Builds the XAML-defined child content for this view.
			InitializeComponent ();
		}
	}
}
