/*
 * Android launcher activity that starts Xamarin.Forms, creates the beacon manager with error
 * reporting through metrics events and toasts, and publishes it on App.BrinolorBeaconsManager.
 * OnCreate schedules LoadApp on the UI thread. LoadApp shows a spinner page, then either loads the
 * app directly or requests runtime permissions. OnRequestPermissionsResult then either closes the
 * app or continues the same loading path. LoadApplicationWithPermissions reaches the App instance
 * through Application.Current, so it needs LoadApplication to have run first.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Widget;
using Brinolor.BeaconsLib;
using Xamarin.Forms;
using XLabs;
using XLabs.Forms;
using Brinolor.Com.Beaconslib;
using System.Diagnostics;
using Plugin.Geolocator;
using Brinolor.Scanner.Database;
using HockeyApp.Android;
using HockeyApp.Android.Metrics;
using Android.Support.V7.App;
using System.Linq;
using Brinolor.Common.Droid;

namespace Brinolor.Scanner.Droid
{
	/// <summary>
	/// Because ScreenSize is listed in ConfigurationChanges, screen-size changes call
	/// OnConfigurationChanged instead of recreating the activity; the orientation is locked to
	/// portrait.
	/// </summary>
	[Activity(
		ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize,
		Label = "BRINOLOR Hive Sensor App",
		Icon = "@drawable/icon",
		MainLauncher = true,
		ScreenOrientation = ScreenOrientation.Portrait
	)]
	public class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);

			// Passes the new configuration to the orientation plugin so shared Forms code learns
			// about orientation changes.
			DeviceOrientation.Forms.Plugin.Droid.DeviceOrientationImplementation.NotifyOrientationChange(newConfig);

		}

		protected override void OnCreate(Bundle bundle)
		{
			// Toolbar and tab layout resources are set before base.OnCreate, which is when
			// FormsAppCompatActivity uses them.
			Xamarin.Forms.Platform.Android.FormsAppCompatActivity.ToolbarResource = Resource.Layout.Toolbar;
			Xamarin.Forms.Platform.Android.FormsAppCompatActivity.TabLayoutResource = Resource.Layout.Tabbar;

			base.OnCreate(bundle);

			// Forms.Init must run before anything reads Xamarin.Forms.Forms.Context, which the
			// manager creation below passes to BLEManagerCore.
			Xamarin.Forms.Forms.Init(this, bundle);

			// The manager is created and its error handlers attached before
			// App.BrinolorBeaconsManager is set, so the app never sees a manager without
			// reporting.
			var mgr = BrinolorBeaconsManager.Init(BLEManagerCore.Create(Xamarin.Forms.Forms.Context), new BeaconFactory());

			// Tracks a metrics event named after the sender's stack text, with the args and beacon
			// MAC address, then shows a short toast.
			mgr.evBeaconError += (x, y) => 
			{
				var act = (x as ActionBase);
				var beacon = (x as BrinolorBeaconBase);
				HockeyApp.MetricsManager.TrackEvent(
					"evBeaconError : " + act.ToStringSafe("Stack"), new Dictionary<string, string>()
					{
						{"Args", y.Args.ToStringSafe("(null)")},
						{"Beacon", beacon.MacAddress.ToStringSafe("(null)")}
					}, new Dictionary<string, double>()
				);
				// BeginInvokeOnMainThread queues the toast on the UI thread, so this handler works
				// whichever thread raises the event.
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Toast.MakeText(Xamarin.Forms.Forms.Context, "Error : " + (x as BrinolorBeaconBase).MacAddress + " :\n" + act.ToStringSafe("Stack") + " :\n" + y.Args.ToString(), ToastLength.Short).Show());
			};

			mgr.evBeaconPartialError += (x, y) => 
			{
				var act = (x as ActionBase);
				var beacon = (x as BrinolorBeaconBase);
				// Partial errors from the all-FF MAC address are dropped; other partial errors are
				// tracked but show no toast.
				if (beacon.MacAddress == "FF:FF:FF:FF:FF:FF") return;
				HockeyApp.MetricsManager.TrackEvent(
					"evBeaconPartialError : " + act.ToStringSafe("Stack"), new Dictionary<string, string>()
					{
						{"Args", y.Args.ToStringSafe("(null)")},
						{"Beacon", beacon.MacAddress.ToStringSafe("(null)")}
					}, new Dictionary<string, double>()
				);
			};

			mgr.evManagerError += (x, y) =>
			{
				// Manager-level errors are tracked by message and shown as a long toast.
				HockeyApp.MetricsManager.TrackEvent("evManagerError : " + y.Message.ToStringSafe("(null)"));
				Xamarin.Forms.Device.BeginInvokeOnMainThread(() => Toast.MakeText(Xamarin.Forms.Forms.Context, "Manager : " + y.ToStringSafe("(null)"), ToastLength.Long).Show());
			};
			App.BrinolorBeaconsManager = mgr;
			
			RoundedBoxView.Forms.Plugin.Droid.RoundedBoxViewRenderer.Init();
			FFImageLoading.Forms.Droid.CachedImageRenderer.Init();

			// Starting the task on the current synchronization context runs LoadApp on the main
			// thread, after OnCreate has returned.
			new Task(() => LoadApp()).Start(TaskScheduler.FromCurrentSynchronizationContext());

		}

		private async void LoadApp()
		{
			var app = new Brinolor.Scanner.App();
			app.MainPage = new ContentPage() { Content = new Grid() };
			var spinner = new ActivityIndicator()
			{
				IsVisible = true,
				IsRunning = true,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.Center
			};
			// The fade is not awaited: it lowers the spinner from full opacity to 0.8 over 8000 ms
			// while loading continues.
			spinner.FadeTo(0.8, 8000, Easing.Linear);
			((app.MainPage as ContentPage).Content as Grid).Children.Add(spinner, 0, 1);
			LoadApplication(app);

			// Crash and metrics registration are skipped while a debugger is attached.
			if (!Debugger.IsAttached)
			{
				CrashManager.Register(this, "YOUR_HOCKEYAPP_APP_ID");
				MetricsManager.Register(Application, "YOUR_HOCKEYAPP_APP_ID");
			}

			NavigationPage.SetHasNavigationBar(app.MainPage, false);

			// Request for permissions, then LoadApplication if granted, kill app if not !
			if ((int)Android.OS.Build.VERSION.SdkInt >= (int)BuildVersionCodes.M)
			{
				var permissions = new List<string>()
				{
					Android.Manifest.Permission.Bluetooth,
					Android.Manifest.Permission.BluetoothAdmin,
					Android.Manifest.Permission.AccessFineLocation,
					Android.Manifest.Permission.AccessCoarseLocation,
					Android.Manifest.Permission.WriteExternalStorage
				};
				// The loop runs over a copy because granted entries are removed from the list;
				// removing from the list being enumerated would throw.
				foreach (var p in permissions.ToArray())
				{
					if (CheckSelfPermission(p) == Permission.Granted) permissions.Remove(p);
				}
				if (permissions.Count > 0)
				{
					// Request code 0 is matched in OnRequestPermissionsResult, which continues
					// loading.
					RequestPermissions(permissions.ToArray(), 0);
				}
				else
				{
					await LoadApplicationWithPermissions();
				}
			}
			else
			{
				// Below API 23 permissions are granted at install time, so loading proceeds at
				// once.
				await LoadApplicationWithPermissions();
			}
		}

		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);

			if (requestCode == 0)
			{
				var deny = false;
				foreach (var res in grantResults)
				{
					// A single denial is enough: [Granted, Denied, Granted] sets deny to true. An
					// empty result array leaves deny false, and loading continues.
					deny |= res == Permission.Denied;
				}
				if (deny)
				{
					Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
					alert.SetTitle(Translation.GetString("dlg_PermissionsNotGranted_Title"));
					alert.SetMessage(Translation.GetString("dlg_PermissionsNotGranted_Msg"));
					// The only button ends every activity in the task and kills the process, so
					// the app does not run with a permission denied.
					alert.SetPositiveButton(Translation.GetString("dlg_PermissionsNotGranted_Ok"), (senderAlert, args) =>
					{
						(Xamarin.Forms.Forms.Context as Android.App.Activity).FinishAffinity();
						Android.OS.Process.KillProcess(Android.OS.Process.MyPid());
					});

					Dialog dialog = alert.Create();
					dialog.Show();
					return;
				}
				else
				{
					// Started on the UI context, so the loading and its dialog run on the main
					// thread.
					new Task(async () => 
					{
						await LoadApplicationWithPermissions();
					}).Start(TaskScheduler.FromCurrentSynchronizationContext());
				}
			}
		}

		private async Task LoadApplicationWithPermissions()
		{
			try
			{
				// Waits 2000 ms, runs LoadAsync, then waits 200 ms before adding the
				// AndroidBug5497 helper to the content view.
				var app = Xamarin.Forms.Application.Current as Brinolor.Scanner.App;
				await Task.Delay(2000);
				await app.LoadAsync();
				await Task.Delay(200);

				// LOAD DIALOG : Enable Geolocation
				AndroidBug5497WorkaroundForXamarinAndroid.assistActivity(this, Android.Resource.Id.Content);
				if ((int)Android.OS.Build.VERSION.SdkInt >= (int)BuildVersionCodes.M && !CrossGeolocator.Current.IsGeolocationEnabled)
				{
					Android.App.AlertDialog.Builder alert = new Android.App.AlertDialog.Builder(this);
					alert.SetTitle(Translation.GetString("dlg_GeolocationIsNeeded_Title"));
					alert.SetMessage(Translation.GetString("dlg_GeolocationIsNeeded_Msg"));
					// The dialog only informs the user: OK does nothing, and the app keeps
					// running.
					alert.SetPositiveButton(Translation.GetString("dlg_GeolocationIsNeeded_Ok"), (x, y) => { });
					Dialog dialog = alert.Create();
					dialog.Show();
				}
			}
			catch (Exception ex)
			{
				throw;
			}
		}

		/// <summary>
		/// This and the next two lifecycle overrides only call the base implementation.
		/// </summary>
		protected override void OnResume()
		{
			base.OnResume();
		}

		protected override void OnPause()
		{
			base.OnPause();
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
		}
	}
}
