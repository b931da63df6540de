/*
 * Xamarin.Forms content view whose constructor builds its layout from the paired XAML markup.
 */
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.DataTemplates.BPW34S
{
    public partial class BPW34S_Photodiode_Settings : ContentView
    {
        public BPW34S_Photodiode_Settings()
        {
            InitializeComponent();
        }
    }
}
