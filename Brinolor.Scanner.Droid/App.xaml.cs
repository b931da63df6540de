/*
 * Sets up the Android app. The constructor starts logging, picks the UI culture for converters and
 * translations, initialises renderers and XAML, installs the global resource dictionary and theme,
 * and hooks the process-wide exception events. LoadAsync, run separately, builds the shared static
 * pages, shows the main page as a modal, then starts scanning. SetTheme can be called at any time
 * to swap the merged theme dictionary and tell listeners through evCurrentThemeChanged.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using Serilog;
using Brinolor.Common.GUI;
using Brinolor.Common.GUI.Converters;
using Brinolor.Scanner.Database;
using Brinolor.Scanner.GUI.Pages;
using Brinolor.Scanner.GUI.Popups;
using Brinolor.Scanner.GUI.Themes;
using Brinolor.Scanner.Models.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Brinolor.BeaconsLib;
using DLToolkit.Forms.Controls;

namespace Brinolor.Scanner
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        internal const string HockeyAppID = "YOUR_HOCKEYAPP_APP_ID";

        #region Pages
        /// <summary>
        /// The page fields are shared app-wide and stay null until LoadAsync assigns them.
        /// </summary>
        public static Page pageMain;
        public static Page pageSetting;
        public static Page pageAbout;
        public static BeaconDetailsPage pageBeaconDetails;
        public static AlertDetails pageAlertDetails;

        public static ExportingProgressPopup popupExportingProgress;
        #endregion



        public static BrinolorBeaconsManager BrinolorBeaconsManager
        {
            get;
            internal set;
        }


        public App()
        {
            // initialize the Logger even before everything is initialized
            Log.Logger = new LoggerConfiguration().WriteTo.AndroidLog(Serilog.Events.LogEventLevel.Verbose).CreateLogger();

            // GetCultureInfo throws CultureNotFoundException for a name it does not know, so the
            // stored language setting must be a valid culture name.
            var lp_CultureInfo = System.Globalization.CultureInfo.GetCultureInfo(SettingsVM.Static.Language.ToLower());
            DateTimeHumanizeConverter.CultureInfo = lp_CultureInfo;
            TimeSpanToElegantConverter.CultureInfo = lp_CultureInfo;
            // The same culture object goes to both converters and the translation lookup, so
            // dates, spans and resource strings agree on one language.
            Translation.Init("Brinolor.Scanner.Droid.Resx.LangResources", typeof(Brinolor.Scanner.App).Assembly, lp_CultureInfo);



            // The renderers are initialised before InitializeComponent, which may create their
            // controls.
            SegmentedControl.FormsPlugin.Android.SegmentedControlRenderer.Init();
            OxyPlot.Xamarin.Forms.Platform.Android.PlotViewRenderer.Init();
            InitializeComponent();
            // Resources is replaced before SetTheme runs, because SetTheme edits
            // Application.Current.Resources.
            Resources = new DicGlobal();

            SetTheme(SettingsVM.Static.Theme);

            FlowListView.Init();

            // Catch Unhandled EXceptions
            AppDomain.CurrentDomain.UnhandledException += (x, e) =>
            {
                var error = e.ExceptionObject;
            };

            // Catch Unobserved Task Exceptions
            TaskScheduler.UnobservedTaskException += (x, e) =>
            {
                if (!e.Observed)
                {
                    // Marking the exception observed keeps the runtime's unobserved-exception
                    // policy from escalating it; it is logged first.
                    Serilog.Log.Error(e.Exception, "Unobserved task exception");
                    // Only exceptions not yet observed are logged and marked, so each is logged
                    // once.
                    e.SetObserved();
                }
            };

        }
        /// <summary>
        /// Raised after every SetTheme call, with Application.Current as the sender, even when the
        /// theme did not change.
        /// </summary>
        public static event EventHandler evCurrentThemeChanged;
        public static void SetTheme(string t_lp_Name)
        {
            Type lp_Theme = null;

            // The comparison is exact and case-sensitive, so "dark", null or any other name
            // selects the light theme.
            if (t_lp_Name == "Dark")
            {
                lp_Theme = typeof(DarkThemeResourceDictionary);
            }
            else
            {
                lp_Theme = typeof(LightThemeResourceDictionary);
            }


            var current = Application.Current.Resources;

            // MergedWith is reassigned only when the type differs, so repeating the current theme
            // does not rebuild the merged dictionary.
            if (current.MergedWith != lp_Theme)
            {

                current.MergedWith = lp_Theme;
            }


            evCurrentThemeChanged?.Invoke(Application.Current, EventArgs.Empty);
        }


        public async Task LoadAsync()
        {
            // Beacon types are registered before any page is built.
            BeaconFactory.Init();

            // Startet langsam weil früher gestartet wird als die Page schon gestartet ist
            await Task.Delay(100);

            pageSetting = new NavigationPage(new SettingsPage());
            await Task.Delay(500);
            pageBeaconDetails = new BeaconDetailsPage();
            await Task.Delay(500);

            var lp_pageScanner = new ScannerPage(new ScannerPageVM());

            pageMain = new MainPage
            {
                Detail = new NavigationPage(lp_pageScanner)
            };
            pageAbout = new AboutPage();


            pageAlertDetails = new AlertDetails();


            popupExportingProgress = new ExportingProgressPopup();


            // Navigation helpers get the Detail page's navigation, so they push inside the
            // scanner's stack; this must follow the creation of pageMain.
            Brinolor.Scanner.NavigationExtensions.Init(((pageMain as MainPage).Detail).Navigation);


            await Task.Delay(500);

            // MainPage here is the Application.MainPage property, not the page type; it must
            // already be set when LoadAsync runs, or .Navigation throws NullReferenceException.
            await MainPage.Navigation.PushModalAsync(pageMain, true);

            await Task.Delay(500);

            // Scanning starts only after the main page has been pushed and shown.
            lp_pageScanner.StartScanning();
            
        }
        





    }
}
