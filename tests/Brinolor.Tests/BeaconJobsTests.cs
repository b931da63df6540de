/*
 * Drives the library's beacon jobs end to end: each run writes a JSON list of beacons to a
 * temporary file, names it in BRINOLOR_BEACONS before BLEManagerCore.Create, and starts a
 * BrinolorBeaconsManager whose BLE manager is a recording proxy and whose factory is a small
 * catalogue. Scan starts scanning and waits until the wanted beacon is listed; Job starts one job
 * and waits until the connection stack is empty and the beacon is disconnected. The asserts then
 * read decoded fields, recorded setting writes and the error events. The nested classes hold the
 * slow fault cases.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Brinolor.BeaconsLib;
using Brinolor.BeaconsLib.Actions;
using Brinolor.BeaconsLib.Beacons;
using Brinolor.BeaconsLib.Common;
using Brinolor.BeaconsLib.NativeInterfaces;
using Brinolor.BeaconsLib.Sensors;
using Brinolor.BeaconsLib.Sensors.BPW34S;
using Brinolor.BeaconsLib.Sensors.HDC1010;
using Brinolor.Com.Beaconslib;
using Newtonsoft.Json;
using Xunit;
using Setting = Brinolor.BeaconsLib.Beacons.BrinolorBeacon_v0.CBeaconSetting;

namespace Brinolor.Tests
{
	// The library's beacon jobs through BrinolorBeaconsManager and the BLE stand-in, on beacons this file writes.
	public class BeaconJobsTests
	{
		/// <summary>
		/// Each anonymous object becomes one JSON entry; byte strings are space-separated hex, and
		/// readings maps the sensor IDs 2, 3 and 4 of the catalogue to the bytes of their history
		/// records.
		/// </summary>
		static object Beacon(string a, string settings, Dictionary<int, string> readings, int rssi = -60,
			string advert = "02 01 06 08 FF 59 00 57 03 00 00 7E", string serial = "S-1") =>
			new { address = "AA:00:00:00:00:" + a, rssi, advert, settings, readings, model = "Hive", serial, hardware = "1.2", firmware = "3.0.4" };

		/// <summary>
		/// Only the fourth byte varies; DownloadSetting reads it back as SensorsON, 0xC0 for the
		/// example beacon.
		/// </summary>
		static string Settings(byte mask) => $"00 00 12 {mask:X2} 04 28 07 00 3C 0A 00 02 0A C8 01 03 32 96 00 00 00";

		/// <summary>
		/// Beacons 02 to 06 each serve one fault case below, and FF is never catalogued.
		/// </summary>
		static readonly string Json = JsonConvert.SerializeObject(new[]
		{
			// the example beacon: its advert, settings and history bytes
			Beacon("01", Settings(0xC0), new Dictionary<int, string> { [2] = "00 00 05 64 65 66 67 68",
				[3] = "00 01 05 " + string.Join(" ", Enumerable.Range(0x64, 25).Select(q => q.ToString("X2"))), [4] = "00 00 03 00 32 64" },
				advert: "02 01 06 0A FF 59 00 57 03 00 C0 7E 80 64"),
			Beacon("02", Settings(0), new Dictionary<int, string> { [2] = "00 00 05 64 65 66" }), // record says 5, holds 3
			Beacon("03", Settings(0), new Dictionary<int, string> { [2] = "00 01 00" + string.Concat(Enumerable.Repeat(" 64", 30)) }), // says 20, holds 30
			Beacon("04", Settings(0), new Dictionary<int, string> { [2] = "" }), // not even a length record
			Beacon("05", null, new Dictionary<int, string>(), serial: null), // sends no settings, has no serial
			Beacon("06", Settings(0), new Dictionary<int, string>(), rssi: -95), // at the edge of range
			Beacon("FF", Settings(0), new Dictionary<int, string>()), // not in the catalogue
		});

		/// <summary>The app's catalogue, as DBBeaconsBase builds v0 beacons: every address but ..:FF, once stored.</summary>
		class Catalogue : IBrinolorBeaconFactory
		{
			/// <summary>
			/// Volatile, so a switch made on the test thread is seen by CreateBeacon wherever the
			/// manager calls it; while false, every address yields null.
			/// </summary>
			public volatile bool Stored = true;

			public Task<BrinolorBeaconBase> CreateBeacon(string t_lp_Address, BrinolorBeaconsManager t_Manager) =>
				Task.FromResult<BrinolorBeaconBase>(!Stored || t_lp_Address.EndsWith("FF") ? null :
					new BrinolorBeacon_v0(t_lp_Address, new SensorBaseVM[] { new HDC1010_Temperature(2, new HDC1010_Temperature_CDBSetting()),
						new HDC1010_Humidity(3, new HDC1010_Humidity_CDBSetting()), new BPW34S_Photodiode(4, new BPW34S_Photodiode.CSetting()) }, t_Manager)
					{
						// UUID_SettingWriter's prefix 0000022D is the one Spy watches for.
						DownloadData_SettingsTriggerID = 1,
						DownloadData_SensorsTriggerID = 2,
						UUID_DataReceiver_Channel = "0000023D-0000-1000-8000-00805F9B34FB",
						UUID_SettingWriter = "0000022D-0000-1000-8000-00805F9B34FB",
						UUID_DataReceiver_Control = "0000021D-0000-1000-8000-00805F9B34FB",
					});
		}

		/// <summary>Passes every call on to the stand-in, noting the setting writes.</summary>
		public class Spy : DispatchProxy
		{
			public IBLEManager Inner;
			public readonly ConcurrentQueue<string> SettingWrites = new ConcurrentQueue<string>();

			protected override object Invoke(MethodInfo t_Method, object[] t_Args)
			{
				// A write is noted only when its second argument starts with the setting writer's
				// UUID prefix, as hyphenated hex of its third argument; every call, noted or not,
				// goes on to Inner.
				if (t_Method.Name == nameof(IBLEManager.WriteCharacteristic) && ((string)t_Args[1]).StartsWith("0000022D"))
					SettingWrites.Enqueue(BitConverter.ToString((byte[])t_Args[2]));
				return t_Method.Invoke(Inner, t_Args);
			}
		}

		class Run
		{
			public BrinolorBeaconsManager Manager;
			public Catalogue Catalogue = new Catalogue();
			public Spy Ble;
			/// <summary>
			/// Concurrent queues, because the event handlers add to them while the test thread
			/// polls and reads them.
			/// </summary>
			public ConcurrentQueue<ActionErrorEventArgs> Errors = new ConcurrentQueue<ActionErrorEventArgs>(), Partial = new ConcurrentQueue<ActionErrorEventArgs>();
		}

		/// <summary>
		/// Serialises setting BRINOLOR_BEACONS and creating the BLE manager, so parallel runs
		/// cannot swap paths between the two steps.
		/// </summary>
		static readonly object EnvLock = new object();

		static Run Start(bool t_bl_Catalogued = true)
		{
			var path = Path.Combine(Path.GetTempPath(), "brinolor-beacons-" + Guid.NewGuid() + ".json");
			File.WriteAllText(path, Json);
			var run = new Run();
			var ble = DispatchProxy.Create<IBLEManager, Spy>();
			run.Ble = (Spy)(object)ble;
			lock (EnvLock)
			{
				Environment.SetEnvironmentVariable("BRINOLOR_BEACONS", path);
				run.Ble.Inner = BLEManagerCore.Create(null);
			}
			run.Catalogue.Stored = t_bl_Catalogued;
			run.Manager = BrinolorBeaconsManager.Init(ble, run.Catalogue);
			run.Manager.evBeaconError += (s, e) => run.Errors.Enqueue(e);
			run.Manager.evBeaconPartialError += (s, e) => run.Partial.Enqueue(e);
			return run;
		}

		static void Until(Func<bool> t_Condition, int t_n_Seconds = 10)
		{
			var watch = Stopwatch.StartNew();
			while (!t_Condition())
			{
				// Polls every 50 ms and fails with "timed out" once the limit passes; the
				// condition is checked first, so one already true never fails.
				Assert.True(watch.Elapsed.TotalSeconds < t_n_Seconds, "timed out");
				Thread.Sleep(50);
			}
		}

		/// <summary>Scans until the beacon is listed; scanning goes on, as in the app.</summary>
		static BrinolorBeacon_v0 Scan(Run t_Run, string t_lp_Last)
		{
			t_Run.Manager.StartScanning(TimeSpan.MaxValue);
			Until(() => t_Run.Manager.GetBeacon("AA:00:00:00:00:" + t_lp_Last) != null);
			return (BrinolorBeacon_v0)t_Run.Manager.GetBeacon("AA:00:00:00:00:" + t_lp_Last);
		}

		static void Job(BrinolorBeacon_v0 t_Beacon, Action t_Job, int t_n_Seconds = 10)
		{
			t_Job();
			// The seconds allowed are raised by tests whose jobs retry.
			Until(() => t_Beacon.ConnectionStack.IsEmpty && t_Beacon.ConnectionState == en_ConnectionState.Disconnected, t_n_Seconds);
		}

		[Fact]
		public void StartScanning_ListsCataloguedBeaconsWithTheirAdverts()
		{
			// Uncatalogued at first, so the first adverts meet a factory that returns null; the
			// beacons must still be listed once it answers.
			var run = Start(t_bl_Catalogued: false);
			Assert.Equal(0, run.Manager.StartScanning(TimeSpan.MaxValue));
			Thread.Sleep(1500);
			run.Catalogue.Stored = true; // the catalogue arrives after the first adverts
			// Six: every entry but FF.
			Until(() => run.Manager.VM.Beacons.Count == 6);
			var b = (BrinolorBeacon_v0)run.Manager.GetBeacon("AA:00:00:00:00:01");
			// Beacon 01's advert gives 87 % battery and revision "3"; −60 is the default rssi of
			// its entry.
			Assert.Equal((87f, -60, "3", "0"), (b.BatteryLvl, b.RSSI, b.SoftwareRevision, b.ErrorCode));
			Assert.Equal(19.6875f, ((HDC1010_Temperature.CItem)b.Sensors[0].CurrentRead).Value);
			Assert.Equal(50.2f, ((HDC1010_Humidity.CItem)b.Sensors[1].CurrentRead).Value, 1);
			Assert.Equal(1398.8f, ((BPW34S_Photodiode.CItem)b.Sensors[2].CurrentRead).Value, 1);
			// Another 1.2 s of adverts, and FF is still unlisted.
			Thread.Sleep(1200);
			Assert.Null(run.Manager.GetBeacon("AA:00:00:00:00:FF"));
			Assert.True(run.Manager.StopScanning());
			Assert.False(run.Manager.VM.IsScanning);
		}

		[Fact]
		public void DownloadData_FillsEachEnabledSensorsReadings()
		{
			var run = Start();
			var b = Scan(run, "01");
			Job(b, b.DownloadData);
			Assert.True(b.ConnectionStack.HasDownloadedDataSensors);
			Assert.Empty(run.Errors);
			var t = b.Sensors[0].GetReadingsAs<HDC1010_Temperature.CItem>().ToArray();
			var h = b.Sensors[1].GetReadingsAs<HDC1010_Humidity.CItem>().ToArray();
			var l = b.Sensors[2].GetReadingsAs<BPW34S_Photodiode.CItem>().ToArray();
			// A temperature byte x gives x · 0.3125 − 19.6875, so 0x64 = 100 gives 11.5625;
			// humidity is x / 255 · 100.
			Assert.Equal(new[] { 11.5625f, 11.875f, 12.1875f, 12.5f, 12.8125f }, t.Select(q => q.Value));
			Assert.Equal(Enumerable.Range(100, 25).Select(q => q / 255f * 100), h.Select(q => q.Value));
			Assert.Equal(new[] { 0, 679.4, 1398.8 }, l.Select(q => Math.Round(q.Value, 1)));
			// oldest first, the last stamped now, a PeriodicTask (60 s) apart
			Assert.InRange(DateTime.UtcNow - t.Last().Date, TimeSpan.Zero, TimeSpan.FromSeconds(10));
			IEnumerable<TimeSpan> Steps(IEnumerable<SensorDataBaseVM> r) => r.Zip(r.Skip(1), (a, c) => c.Date - a.Date);
			Assert.All(Steps(t).Concat(Steps(h)).Concat(Steps(l)), q => Assert.Equal(TimeSpan.FromSeconds(60), q));
			// 42 bytes: the three records are 3 + 5, 3 + 25 and 3 + 3 bytes long.
			Assert.StartsWith("Download : 100% ( 42 / 42 )", b.ConnectionStack.OfType<DownloadData_Sensors>().Single().ToString());
		}

		[Fact]
		public void DownloadSetting_DecodesDeviceAndSensorSettings()
		{
			var run = Start();
			var b = Scan(run, "01");
			Job(b, b.DownloadSetting);
			var s = (Setting)b.BeaconSetting;
			Assert.True(s.Processed);
			Assert.Equal(((byte)0xC0, (byte)4, 1000.0, (byte)6, 60.0, (short)1000), (s.SensorsON, s.TXPower, s.AdvInterval.TotalMilliseconds, s.AdvChannel, s.PeriodicTask.TotalSeconds, s.DataCount));
			// The sensors' calibrations come from the same settings block.
			Assert.Equal(2, ((HDC1010_Temperature)b.Sensors[0]).BeaconSetting.Calibration);
			Assert.Equal(-3, ((HDC1010_Humidity)b.Sensors[1]).BeaconSetting.Calibration);
			// Downloaded values set the properties without queuing them as changes.
			Assert.Empty(b.PendingSettings);
		}

		[Fact]
		public void DownloadDeviceSystemInfo_FillsTheFourStrings()
		{
			var run = Start();
			var b = Scan(run, "01");
			Job(b, b.DownloadDeviceSystemInfo);
			Assert.Equal(("Hive", "S-1", "1.2", "3.0.4"), (b.ModelNumber, b.SerialNumber, b.HardwareRevision, b.FirmwareRevision));
		}

		[Fact]
		public void ApplyPendingSettings_WritesEachChangeAndEmptiesTheList()
		{
			var run = Start();
			var b = Scan(run, "01");
			Job(b, b.DownloadSetting);
			var s = (Setting)b.BeaconSetting;
			var t = ((HDC1010_Temperature)b.Sensors[0]).BeaconSetting;
			s.TXPower = 7;
			s.PeriodicTask = TimeSpan.FromSeconds(300);
			t.Calibration = -4;
			t.LimitMax = 30;
			// Clears the photodiode's bit 0x40, leaving mask 0x80.
			b.SetSensorOn(4, false);
			Assert.Equal(5, b.PendingSettings.Count);
			Thread.Sleep(1500); // adverts with the old mask keep coming meanwhile
			Job(b, b.ApplyPendingSettings);
			// One write per change in the order made: TX power 7, the 300 s period as 01-2C,
			// calibration, limit, then mask 0x80, which the adverts still carrying 0xC0 did not
			// undo.
			Assert.Equal(new[] { "01-01-07-00", "01-04-01-2C", "02-01-01-04", "02-04-00-9F", "01-00-80-00" }, run.Ble.SettingWrites);
			Assert.Empty(b.PendingSettings);
			Assert.Empty(run.Errors);
		}

		[Fact]
		public void Connect_StaysConnectedUntilDisconnect()
		{
			var run = Start();
			var b = Scan(run, "01");
			b.Connect();
			Until(() => b.ConnectionStack.IsEmpty && b.ConnectionState == en_ConnectionState.Connected);
			Thread.Sleep(1000); // the stack controller passes every 250 ms
			Assert.Equal(BluetoothProfileState.Connected, run.Manager.BleManager.GetDeviceConnectionState(b.MacAddress));
			Job(b, b.Disconnect);
			Assert.Equal(BluetoothProfileState.Disconnected, run.Manager.BleManager.GetDeviceConnectionState(b.MacAddress));
		}

		// Each fault class runs apart from the others, so their waits overlap.
		public class StreamFaults
		{
			[Theory]
			[InlineData("02", typeof(NotEnoughtBytesErrorArgs))]
			[InlineData("03", typeof(TooManyBytesErrorArgs))]
			[InlineData("04", typeof(IncorrectConfigBytesErrorArgs))]
			public void BadSensorStream_AbortsTheDownloadWithoutRetry(string t_lp_Last, Type t_Error)
			{
				var run = Start();
				var b = Scan(run, t_lp_Last);
				Job(b, b.DownloadData, 15);
				// A single error and no partial ones: a bad stream aborts the download at once
				// instead of retrying.
				var e = Assert.Single(run.Errors);
				Assert.IsType(t_Error, e.Args);
				Assert.IsType<DownloadData_Sensors>(e.Action);
				Assert.Empty(run.Partial);
				Assert.False(b.ConnectionStack.HasDownloadedDataSensors);
			}
		}

		public class GattErrors
		{
			[Fact]
			public void GattErrorOnRead_IsRetriedTwiceThenAborts()
			{
				var run = Start();
				var b = Scan(run, "05");
				Job(b, b.DownloadDeviceSystemInfo, 30);
				// Beacon 05 has no serial, so that read fails with GATT status 133 three times:
				// two partial errors, then the final error.
				Assert.Equal(3, run.Partial.Concat(run.Errors).Count(q => q.Args is ActionGattErrorArgs g && g.GattStatus == 133
					&& ((ReadSystemProperty)q.Action).PropertyID == en_SystemsProperties.SerialNumber));
				Assert.Equal(2, run.Partial.Count);
				Assert.Single(run.Errors);
				// The other properties are still read: the model number is set while the serial
				// stays null.
				Assert.Equal("Hive", b.ModelNumber);
				Assert.Null(b.SerialNumber);
			}
		}

		public class Timeouts
		{
			[Fact]
			public void SilentBeacon_TimesOutIsRetriedTwiceThenAborts()
			{
				var run = Start();
				var b = Scan(run, "05");
				Job(b, b.DownloadSetting, 45);
				// Beacon 05 sends no settings: three timeouts, two as partial errors and the last
				// as the error.
				Assert.Equal(3, run.Partial.Concat(run.Errors).Count(q => q.Args is ActionTimeoutErrorArgs && q.Action is DownloadData_Settings));
				Assert.Equal(2, run.Partial.Count);
				Assert.Single(run.Errors);
				Assert.False(b.BeaconSetting.Processed);
			}
		}

		public class ConnectFailures
		{
			[Fact]
			public void FailingConnect_IsRetriedThreeTimesThenDropsTheJob()
			{
				var run = Start();
				var b = Scan(run, "06");
				// Beacon 06, at −95 dBm, fails every connect with status 133: three partial errors
				// for the retries, then one final error, which becomes the stack's CriticalError;
				// neither data nor settings arrive.
				Job(b, b.DownloadData, 30);
				Assert.Equal(3, run.Partial.Count);
				var e = Assert.Single(run.Errors);
				Assert.All(run.Partial.Append(e), q => Assert.Equal(133, ((ActionGattErrorArgs)q.Args).GattStatus));
				Assert.Same(e.Args, b.ConnectionStack.CriticalError);
				Assert.False(b.ConnectionStack.HasDownloadedDataSensors);
				Assert.False(b.BeaconSetting.Processed);
			}
		}
	}
}
