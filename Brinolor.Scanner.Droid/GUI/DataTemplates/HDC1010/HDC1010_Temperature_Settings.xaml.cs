/*
 * Code-behind for a Xamarin.Forms view whose layout is declared in its paired XAML, compiled at
 * build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brinolor.Scanner.GUI.DataTemplates.HDC1010
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HDC1010_Temperature_Settings : ContentView
    {
        public HDC1010_Temperature_Settings()
        {
            // Builds the controls declared in the XAML; without this call the view stays empty.
            this.InitializeComponent();
        }
    }
}
