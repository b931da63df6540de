/*
 * Code-behind for a Xamarin.Forms resource dictionary whose entries come from its paired XAML
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Brinolor.Common.GUI.Converters;
using Brinolor.Common.GUI;
using Brinolor.Common.GUI.Controls;
using Brinolor.Scanner.GUI.Converters;
using Brinolor.Scanner.GUI.Themes;

namespace Brinolor.Scanner
{
    public partial class DicGlobal : ResourceDictionary
    {

        public DicGlobal()
        {
            // Loads the XAML-declared resources into this dictionary; nothing else adds them.
            InitializeComponent();
        }
    }
}
