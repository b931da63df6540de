/*
 * Xamarin.Forms cell view whose details button passes its bound alert to a shared popup page, then
 * shows that page as a popup.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;

namespace Brinolor.Scanner.GUI.DataTemplates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertShortCellDataTemplate : ContentView
    {
        public AlertShortCellDataTemplate()
        {
            InitializeComponent();
        }

        private async void btDetails_Clicked(object sender, EventArgs e)
        {
            // SetVM runs before the push so the shared page shows this cell's alert; "as" passes
            // null when BindingContext is not an AlertVM.
            App.pageAlertDetails.SetVM(this.BindingContext as Models.AlertVM);
            await this.Navigation.PushPopupAsync(App.pageAlertDetails);
        }
    }
}
