/*
 * Code-behind for a XAML content view; the constructor only loads the markup.
 */
using Xamarin.Forms;
using XLabs.Forms.Controls;

namespace Brinolor.Scanner.GUI.DataTemplates.HDC1010
{
    public partial class HDC1010_Humidity_Settings : ContentView
	{
		public HDC1010_Humidity_Settings()
		{
			InitializeComponent();
		}
	}
}
