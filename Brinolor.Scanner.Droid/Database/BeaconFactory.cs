/*
 * Keeps a local SQLite copy of the online beacon table and of the per-beacon temperature and
 * humidity alert settings, and attaches those alerts to beacons built by the base class. Init must
 * run first, because it opens DBConn, which every other member uses. All database access goes
 * through the shared sqlLock. CreateBeacon loads or creates the two alert rows for a beacon's MAC
 * address and subscribes AlertScript_PropertyChanged to them, so any later property change on an
 * alert is written back to its row.
 */
using HockeyApp;
using Microsoft.WindowsAzure.MobileServices;
using Serilog;
using Brinolor.BeaconsLib;
using Brinolor.BeaconsLib.Alerts;
using Brinolor.BeaconsLib.Common;
using Brinolor.BeaconsLib.NativeInterfaces;
using Brinolor.BeaconsLib.Sensors.BPW34S;
using Brinolor.BeaconsLib.Sensors.HDC1010;
using Brinolor.Scanner;
using Brinolor.BeaconsLib.Sensors.SHT20;
using SQLite;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace Brinolor.Scanner.Database
{
	public class BeaconFactory : DBBeaconsBase
	{

		#region Statics
		private const string AzureWebApiUrl = "https://beacon-service.example/";

		public static MobileServiceClient Client { get; private set; }
		public static IMobileServiceTable<Brinolor.BeaconsLib.BeaconWebModel> BeaconTable { get; private set; }

		public static SQLiteConnection DBConn { get; private set; }

		public static async void Init()
		{
			// The database file lives in the personal documents folder, and DateTime values are
			// stored as ticks.
			DBConn = new SQLiteConnection(System.IO.Path.Combine(
				System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments),
				"Brinolor.Scanner.db"), storeDateTimeAsTicks: true);

			// Each table is created only if it doesn't exist yet, so running this again on every
			// start keeps the existing rows.
			DBConn.CreateTable<Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert>();
			DBConn.CreateTable<Brinolor.BeaconsLib.Alerts.HumidityScriptAlert>();
			DBConn.CreateTable<Brinolor.BeaconsLib.BeaconWebModel>();

			try
			{
				Client = new MobileServiceClient(AzureWebApiUrl);
				BeaconTable = Client.GetTable<Brinolor.BeaconsLib.BeaconWebModel>();
				if (BeaconTable != null)
				{
					// Items are fetched in pages of 1000, and the loop keeps loading until the
					// service reports no more pages, so the collection holds the whole remote
					// table before anything local is touched.
					var items = await BeaconTable.ToCollectionAsync(1000);

					while (items.HasMoreItems)
					{
						await items.LoadMoreItemsAsync();
					}

					// The local rows are deleted only after all pages have loaded, so a failed
					// fetch leaves the old copy in place. The lock makes readers see either the
					// old set or the new set.
					lock (sqlLock)
					{
						DBConn.DeleteAll<Brinolor.BeaconsLib.BeaconWebModel>();
						DBConn.InsertAll(items);
					}
				}
			}
			catch (Exception ex)
			{
				Serilog.Log.Error(ex, "Updating beacons from online.");
			}
		}
		#endregion

		#region SQL Attributes
		/// <summary>
		/// This lock is shared by Init, GetWebModel, CreateBeacon and the alert update handler; it
		/// guards every use of DBConn.
		/// </summary>
		public static object sqlLock = new object();
		#endregion

		public override Task<T> GetSensorSetting<T>(string t_lp_SensorId)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// A null address throws at once, before any task exists. Database errors inside the task
		/// are logged and turn into a null result. The outer catch only covers a failure to start
		/// the task.
		/// </summary>
		public override Task<Brinolor.BeaconsLib.BeaconWebModel> GetWebModel(string t_lp_Address)
		{
			Serilog.Log.Information("Getting info for {beacon}", t_lp_Address);
			if (t_lp_Address == null) throw new ArgumentNullException("t_lp_Address");

			try
			{
				return Task.Run<BeaconWebModel>(() =>
				{
					Brinolor.BeaconsLib.BeaconWebModel result = null;
					try
					{
						lock (BeaconFactory.sqlLock)
						{
							// The whole table is read into memory, then matched on Id, ignoring
							// case under the current culture; no match gives null.
							result = DBConn.Table<BeaconWebModel>().ToArray().FirstOrDefault(q => String.Equals(q.Id, t_lp_Address
								, StringComparison.CurrentCultureIgnoreCase));
						}

						return result;
					}
					catch (Exception ex)
					{
						Serilog.Log.Error(ex, "err {mac} : getting info", t_lp_Address);
						return null;
					}
				});
			}
			catch (Exception ex)
			{
				Serilog.Log.Information(ex, "err {mac} : {message}", t_lp_Address, ex.Message);
				return null;
			}
		}

		public override async Task<BrinolorBeaconBase> CreateBeacon(string t_lp_Address
			, BrinolorBeaconsManager t_Manager)
		{
			try
			{
				// A base result that is not a BrinolorBeacon_v0_VM makes the cast throw, and the
				// catch below returns null.
				Brinolor.BeaconsLib.Models.ViewModels.BrinolorBeacon_v0_VM beacon = (Brinolor.BeaconsLib.Models.ViewModels.BrinolorBeacon_v0_VM)await base.CreateBeacon(t_lp_Address, t_Manager);
				if (beacon == null)
				{
					return null;
				}

				lock (sqlLock)
				{
					Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert tempAlert = DBConn.Find<Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert>(q => q.BeaconMac == beacon.MacAddress);
					Brinolor.BeaconsLib.Alerts.HumidityScriptAlert humAlert = DBConn.Find<Brinolor.BeaconsLib.Alerts.HumidityScriptAlert>(q => q.BeaconMac == beacon.MacAddress);

					// A beacon seen for the first time gets a stored default window of 21–23 for
					// temperature, with a 1-minute MinPeriod.
					if (tempAlert == null)
					{
						tempAlert = new Brinolor.BeaconsLib.Alerts.TemperatureScriptAlert()
						{
							MinTemperature = 21,
							MaxTemperature = 23,
							MinPeriod = TimeSpan.FromMinutes(1),
							BeaconMac = beacon.MacAddress
						};
						DBConn.Insert(tempAlert);
					}
					else
					{
						tempAlert.MinPeriod = tempAlert.MinPeriod;
					}

					// The humidity default window is 35–37, also with a 1-minute MinPeriod.
					if (humAlert == null)
					{
						humAlert = new Brinolor.BeaconsLib.Alerts.HumidityScriptAlert()
						{
							MinHumidity = 35,
							MaxHumidity = 37,
							MinPeriod = TimeSpan.FromMinutes(1),
							BeaconMac = beacon.MacAddress
						};
						DBConn.Insert(humAlert);
					}
					else
					{
						humAlert.MinPeriod = humAlert.MinPeriod;
					}

					tempAlert.Beacon = beacon;
					humAlert.Beacon = beacon;

					// The handler is attached after the Beacon assignments, so those assignments
					// can't trigger a database update.
					tempAlert.PropertyChanged += AlertScript_PropertyChanged;
					humAlert.PropertyChanged += AlertScript_PropertyChanged;

					beacon.AlertsScripts.Add(tempAlert);
					beacon.AlertsScripts.Add(humAlert);
				}
				return beacon;
			}
			catch (Exception exc)
			{
				Log.Error(exc, "CreateBeacon");
				return null;
			}
		}

		/// <summary>
		/// The sender is written back as a whole row. Failures are reported as a tracked event
		/// carrying the exception and the sender, and are not rethrown.
		/// </summary>
		private static void AlertScript_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			try
			{
				lock (sqlLock)
					DBConn.Update(sender);
			}
			catch (Exception exc)
			{
				MetricsManager.TrackEvent("SQLException_Update",
						 new Dictionary<string, string> { { "Exception", exc.ToString() }, { "Target", sender.ToStringSafe() } },
						 new Dictionary<string, double>());
			}
		}
	}
}
