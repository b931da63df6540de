using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Pages
{
    /// <summary>
    /// Built by App.LoadAsync into App.pageSetting; the settings themselves live in the side menu.
    /// </summary>
    public class SettingsPage : ContentPage
    {
    }
}
