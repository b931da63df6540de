#pragma warning disable 1591

namespace Brinolor.Scanner.GUI.Themes {
    public partial class DarkThemeResourceDictionary : Xamarin.Forms.ResourceDictionary {
        public DarkThemeResourceDictionary()
        {
            InitializeComponent();
        }
    }
}
