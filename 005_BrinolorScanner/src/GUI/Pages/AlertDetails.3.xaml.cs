namespace Brinolor.Scanner.GUI.Pages
{
    using Rg.Plugins.Popup.Services;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertDetails : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// The details view is declared in the XAML half of this partial class; the constructor
        /// only builds it.
        /// </summary>
        public AlertDetails()
        {
            this.InitializeComponent();
        }
    }
}
