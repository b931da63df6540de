/*
 * Side menu page for the Android scanner: it binds a settings grid to the shared settings object,
 * shows the assembly version, and opens feedback, the about page and a CSV export settings popup.
 * Setting changes show a restart notice unless the constructor is still binding.
 */
using System;
using System.Reflection;

using Xamarin.Forms;
using HockeyApp.Android;
using Rg.Plugins.Popup.Extensions;
using Brinolor.Scanner.GUI.Converters;
using Brinolor.Scanner.GUI.Pages;
using Android.Net;

namespace Brinolor.Scanner.GUI.Pages {
  public partial class MasterPage : ContentPage {

    ExportSettings_CSV pageExportSettings_CSV;

    public bool BlockNotify { get; private set; }

    public MasterPage() {
      InitializeComponent();

      // Raised while the binding context is assigned, so change events from the initial binding
      // don't reach the restart dialog.
      BlockNotify = true;
      grSettings.BindingContext      = SettingsVM.Static;
      // BlockNotify false
      BlockNotify = false;

      // One popup instance is created here and reused on each export button press.
      pageExportSettings_CSV = new ExportSettings_CSV();


      Version version = Assembly.GetExecutingAssembly().GetName().Version;
      DateTime versionTime = new DateTime(2000, 1, 1);
      versionTime = versionTime.AddDays(version.Build);
      versionTime.AddSeconds(version.Revision * 2);
      lbVersion.Text = version.ToString();
    }

    /// <summary>
    /// Wysyla raport do HockeyApp
    /// </summary>
    void btSendFeedback_Clicked(object sender, EventArgs e) {
      // The empty array opens the feedback screen with no attachments.
      FeedbackManager.ShowFeedbackActivity(Forms.Context.ApplicationContext, new Android.Net.Uri[] { });
    }

    async void SettingChanged_Dialog(object sender, EventArgs e) {
      // Skipped while the constructor is binding settings.
      if (!BlockNotify) {
        await DisplayAlert(Translation.GetString("dlg_SettingChangedRestart_Title")
        , Translation.GetString("dlg_SettingChangedRestart_Msg")
        , Translation.GetString("dlg_SettingChangedRestart_Ok"));
      }
    }

    async void btAbout_Clicked(object sender, EventArgs e) {
      // Pushes the about page onto the detail stack, then closes the side menu.
      await (App.pageMain as MainPage).Detail.Navigation.PushAsyncSingle(App.pageAbout);
      (App.pageMain as MainPage).IsPresented = false;
    }

    async void btExportSetting_CSVReadings(object sender, EventArgs e) {
      await Navigation.PushPopupAsync(pageExportSettings_CSV);
    }
  }
}
