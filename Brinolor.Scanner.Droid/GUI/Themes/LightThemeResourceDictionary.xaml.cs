/*
 * Supplies a compiled XAML resource dictionary whose entries come from its paired markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brinolor.Scanner.GUI.Themes {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class LightThemeResourceDictionary : ResourceDictionary {
        public LightThemeResourceDictionary () {
            // Loads the entries declared in the paired XAML into this dictionary.
            InitializeComponent ();
        }
    }
}
