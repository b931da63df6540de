/*
 * Popup page whose slSettings element binds to the shared SettingsVM.Static object.
 */
using Rg.Plugins.Popup.Services;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Popups
{
	public partial class ExportingProgressPopup : PopupPage
	{		
		public ExportingProgressPopup ()
		{
			InitializeComponent ();

			// Must follow InitializeComponent, which assigns slSettings from the XAML.
			slSettings.BindingContext = SettingsVM.Static;
		}
	}
}
