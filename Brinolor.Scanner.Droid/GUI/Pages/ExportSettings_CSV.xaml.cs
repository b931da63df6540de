/*
 * Popup page for CSV export settings that uses the shared SettingsVM.Static object as its binding
 * context, and whose OK button closes the popup.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brinolor.Scanner.GUI.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExportSettings_CSV : PopupPage
	{
		public ExportSettings_CSV ()
		{
            InitializeComponent();
            BindingContext = SettingsVM.Static;
        }

        private async void btOk_Clicked(object sender, EventArgs e)
        {
            // Closing the popup is the only thing the OK handler does.
            await Navigation.PopPopupAsync();
        }
    }
}
