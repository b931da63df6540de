/*
 * Code-behind for a content view whose constructor builds its UI from XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brinolor.Scanner.GUI.DataTemplates.HDC1010
{
    public partial class HDC1010_Humidity_QuickView : ContentView
    {
        public HDC1010_Humidity_QuickView()
        {
            InitializeComponent();
        }
    }
}
