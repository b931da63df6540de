/*
 * Shows a label filled from the translation lookup and fills it again whenever the app-wide
 * theme-changed event fires.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brinolor.Scanner.GUI.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
            lbAbout.Text = Translation.GetString("lbAbout");

            App.evCurrentThemeChanged += App_evCurrentThemeChanged;
        }

        void App_evCurrentThemeChanged(object sender, EventArgs e)
        {
            // Clearing first makes the next assignment a real value change, so the label
            // re-renders even when the translated string is identical.
            lbAbout.Text = null;
            lbAbout.Text = Translation.GetString("lbAbout");
        }
    }
}
