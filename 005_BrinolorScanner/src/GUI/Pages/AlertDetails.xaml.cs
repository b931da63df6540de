using Rg.Plugins.Popup.Pages;
using Brinolor.Scanner.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OxyPlot.Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Pages
{
    public partial class AlertDetails : PopupPage
    {
        public AlertVM VM { get; private set; }
        public AlertDetails()
        {
            // Must run before Graph is touched, since XAML-named elements are null until then.
            InitializeComponent();

            Graph.Model = Normaldistribution();
        }

        public void SetVM(AlertVM t_VM)
        {
            // XAML bindings resolve against this alert; VM keeps the same instance.
            BindingContext = VM = t_VM;
        }
    }
}
