// Stand-in for Rg.Plugins.Popup's PopupNavigation: a popup stack kept on the main page's modal stack.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        static readonly List<KeyValuePair<PopupPage, INavigation>> popups = new List<KeyValuePair<PopupPage, INavigation>>();

        internal static Task PushAsync(PopupPage page, bool animate)
        {
            var navigation = Application.Current.MainPage.Navigation;
            popups.Add(new KeyValuePair<PopupPage, INavigation>(page, navigation));
            return navigation.PushModalAsync(page, animate);
        }

        /// <summary>
        /// Popups already closed another way (the back button) are dropped first.
        /// </summary>
        public static Task PopAsync(bool animate = true)
        {
            popups.RemoveAll(p => !p.Value.ModalStack.Contains(p.Key));
            if (popups.Count == 0)
                return Task.CompletedTask;
            var top = popups[popups.Count - 1];
            popups.RemoveAt(popups.Count - 1);
            return top.Value.PopModalAsync(animate);
        }
    }
}
