/*
 * Xamarin.Forms view whose content is defined by its XAML markup, with no added logic.
 */
using Brinolor.Scanner.GUI.Converters;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.DataTemplates.BPW34S
{
    public partial class BPW34S_Photodiode_QuickView : ContentView
    {
        public BPW34S_Photodiode_QuickView()
        {
            // Loads the XAML-defined element tree; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
