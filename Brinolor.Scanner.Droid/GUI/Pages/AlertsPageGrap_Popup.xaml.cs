/*
 * A popup page that records its visibility in IsShown and raises caller-supplied handlers when it
 * appears or disappears. Callers fill its root frame and toggle a loading indicator.
 */
namespace Brinolor.Scanner.GUI.Pages
{
    using Rg.Plugins.Popup.Services;
    using System;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertsPageGrap_Popup : Rg.Plugins.Popup.Pages.PopupPage
    {
        public AlertsPageGrap_Popup()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Pops whichever popup is topmost on the shared popup stack, which is this page only while
        /// nothing sits above it.
        /// </summary>
        private async void OnClose(object sender, EventArgs e)
        {
            await PopupNavigation.PopAsync();
        }

        public EventHandler evAppearing;

        protected override void OnAppearing()
        {
            // Set before the base call and the handler, so subscribers already see IsShown as
            // true.
            IsShown = true;
            base.OnAppearing();
            evAppearing?.Invoke(this, EventArgs.Empty);
        }

        public EventHandler evDisappearing;

        protected override void OnDisappearing()
        {
            IsShown = false;
            base.OnDisappearing();
            evDisappearing?.Invoke(this, EventArgs.Empty);
        }

        public ContentView RootContent
        {
            get
            {
                return this.frRoot;
            }
        }

        public bool OnIndicator
        {
            get
            {
                // Reads the indicator directly, so there is no separate field to keep in sync.
                return this.acLoading.IsRunning;
            }

            set
            {
                this.acLoading.IsRunning = value;
            }
        }

        public bool IsShown { get; private set; }
    }
}
