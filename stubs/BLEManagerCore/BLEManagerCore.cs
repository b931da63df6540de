// Stand-in for the phone's BLE stack and the beacons in range: answers IBLEManager from a JSON file of beacons (BRINOLOR_BEACONS, default stubs/data/beacons.json).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Brinolor.BeaconsLib.NativeInterfaces;
using Newtonsoft.Json;

namespace Brinolor.Com.Beaconslib
{
	public class BLEManagerCore : IBLEManager
	{
		const int UnknownAddress = 1, NotConnected = 2, NoSuchCharacteristic = 3, GattError = 133;

		/// <summary>
		/// One beacon of the file. Settings and each reading block (keyed by sensor ID) are held as the
		/// beacon stores them: a 3-byte length record, then the bytes. Hex strings, spaces allowed.
		/// </summary>
		class Beacon
		{
			public string Address;
			public int Rssi;
			public string Advert;
			public string Settings;
			public SortedDictionary<int, string> Readings = new SortedDictionary<int, string>();
			public string Model, Serial, Hardware, Firmware;
			[JsonIgnore] public int State;
			[JsonIgnore] public byte[] Value = new byte[0], SystemValue = new byte[0];
		}

		readonly string mPath = FindData();
		readonly List<Beacon> mBeacons;
		readonly List<IBLEManagerCallbacks> mCallbacks = new List<IBLEManagerCallbacks>();
		readonly BlockingCollection<Action> mQueue = new BlockingCollection<Action>();
		readonly Thread mWorker;
		System.Threading.Timer mScanTimer;

		DateTime mLoaded;

		BLEManagerCore()
		{
			mBeacons = Load();
			mLoaded = File.GetLastWriteTimeUtc(mPath);
			mWorker = new Thread(() => { foreach (var a in mQueue.GetConsumingEnumerable()) a(); }) { IsBackground = true, Name = "BLE callbacks" };
			mWorker.Start();
		}

		public static IBLEManager Create(Android.Content.Context t_Context)
		{
			return new BLEManagerCore();
		}

		List<Beacon> Load() => JsonConvert.DeserializeObject<List<Beacon>>(File.ReadAllText(mPath));

		/// <summary>The file BRINOLOR_BEACONS names, else stubs/data/beacons.json under the current folder or a folder above the executable.</summary>
		static string FindData()
		{
			var path = Environment.GetEnvironmentVariable("BRINOLOR_BEACONS");
			if (!string.IsNullOrEmpty(path)) return path;
			var rel = Path.Combine("stubs", "data", "beacons.json");
			for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null && !File.Exists(rel); dir = dir.Parent)
				if (File.Exists(Path.Combine(dir.FullName, rel))) return Path.Combine(dir.FullName, rel);
			return rel;
		}

		static byte[] Hex(string t_lp_Hex) => Convert.FromHexString(t_lp_Hex.Replace(" ", ""));
		static bool Is(string t_lp_UUID, string t_lp_Short) => t_lp_UUID != null && t_lp_UUID.StartsWith(t_lp_Short, StringComparison.OrdinalIgnoreCase);
		static string Uuid(string t_lp_Short) => t_lp_Short + "-0000-1000-8000-00805F9B34FB";

		Beacon Find(string t_lp_Address) => mBeacons.FirstOrDefault(q => string.Equals(q.Address, t_lp_Address, StringComparison.OrdinalIgnoreCase));

		/// <summary>Results go out one at a time on one thread; those of a call from another thread wait a moment, so they come after it returned.</summary>
		void Post(Action t_Action)
		{
			if (Thread.CurrentThread != mWorker)
			{
				var a = t_Action;
				t_Action = () => { Thread.Sleep(20); a(); };
			}
			mQueue.Add(t_Action);
		}

		void Each(Action<IBLEManagerCallbacks> t_Call)
		{
			IBLEManagerCallbacks[] callbacks;
			lock (mCallbacks) callbacks = mCallbacks.ToArray();
			foreach (var c in callbacks)
				try { t_Call(c); }
				catch (Exception e) { Console.Error.WriteLine("BLE callback failed: " + e); }
		}

		/// <summary>0 when the address is a beacon in range with a live link.</summary>
		int Linked(string t_lp_Address, out Beacon t_Beacon)
		{
			t_Beacon = Find(t_lp_Address);
			return t_Beacon == null ? UnknownAddress : t_Beacon.State != BluetoothProfileState.Connected ? NotConnected : 0;
		}

		public void AddCallback(IBLEManagerCallbacks t_Callback) { lock (mCallbacks) mCallbacks.Add(t_Callback); }
		public void RemoveCallback(IBLEManagerCallbacks t_Callback) { lock (mCallbacks) mCallbacks.Remove(t_Callback); }
		public string[] GetSystemConnectedDevices() => mBeacons.Where(q => q.State == BluetoothProfileState.Connected).Select(q => q.Address).ToArray();

		public int StartScanning()
		{
			lock (mBeacons)
			{
				// A scan hears the beacons as the file now has them, when it was changed (RSSI and advert).
				var changed = File.GetLastWriteTimeUtc(mPath);
				if (mScanTimer == null && changed != mLoaded)
				{
					mLoaded = changed;
					foreach (var n in Load())
						if (Find(n.Address) is Beacon b) { b.Rssi = n.Rssi; b.Advert = n.Advert; }
				}
				mScanTimer ??= new System.Threading.Timer(_ =>
				{
					foreach (var b in mBeacons)
						Post(() => Each(c => c.OnDeviceScanned(b.Address, b.Rssi, Hex(b.Advert))));
				}, null, 0, 1000);
			}
			return 0;
		}

		public int StopScanning()
		{
			lock (mBeacons)
			{
				mScanTimer?.Dispose();
				mScanTimer = null;
			}
			return 0;
		}

		public int GetDeviceConnectionState(string t_lp_Address) => Find(t_lp_Address)?.State ?? BluetoothProfileState.Disconnected;

		public int Connect(string t_lp_Address)
		{
			var b = Find(t_lp_Address);
			if (b == null) return UnknownAddress;
			b.State = BluetoothProfileState.Connecting;
			// A beacon at the edge of range (below -90 dBm) is heard but the link fails, as GATT_ERROR.
			var status = b.Rssi < -90 ? GattError : 0;
			Post(() =>
			{
				b.State = status == 0 ? BluetoothProfileState.Connected : BluetoothProfileState.Disconnected;
				Each(c => c.OnConnectionStateChange(b.Address, status, b.State));
			});
			return 0;
		}

		public int Disconnect(string t_lp_Address)
		{
			var b = Find(t_lp_Address);
			if (b == null) return UnknownAddress;
			b.State = BluetoothProfileState.Disconnecting;
			Post(() =>
			{
				b.State = BluetoothProfileState.Disconnected;
				Each(c => c.OnConnectionStateChange(b.Address, 0, b.State));
			});
			return 0;
		}

		public int RequestMTU(string t_lp_Address, int t_n_Value)
		{
			var error = Linked(t_lp_Address, out var b);
			if (error == 0) Post(() => Each(c => c.OnMtuChanged(b.Address, t_n_Value, 0)));
			return error;
		}

		public int DiscoverServices(string t_lp_Address)
		{
			var error = Linked(t_lp_Address, out var b);
			if (error == 0) Post(() => Each(c => c.OnServicesDiscovered(b.Address, 0)));
			return error;
		}

		public bool ContainsBrinolorService(string t_lp_Address) => Find(t_lp_Address) != null;

		public int SetCharacteristicNotification(string t_lp_Address, string t_lp_UUID, bool t_bl_Enable)
		{
			var error = Linked(t_lp_Address, out var b);
			if (error == 0) Post(() => Each(c => c.OnDescriptorWrite(b.Address, t_lp_UUID, Uuid("00002902"), 0)));
			return error;
		}

		/// <summary>The beacon's own characteristics are not readable; it sends its data as notifications.</summary>
		public int ReadCharacteristic(string t_lp_Address, string t_lp_UUID)
		{
			var error = Linked(t_lp_Address, out _);
			return error != 0 ? error : NoSuchCharacteristic;
		}

		public int ReadSystemCharacteristic(string t_lp_Address, string t_lp_UUID)
		{
			var error = Linked(t_lp_Address, out var b);
			if (error != 0) return error;
			string text;
			if (Is(t_lp_UUID, "00002A24")) text = b.Model;
			else if (Is(t_lp_UUID, "00002A25")) text = b.Serial;
			else if (Is(t_lp_UUID, "00002A27")) text = b.Hardware;
			else if (Is(t_lp_UUID, "00002A26")) text = b.Firmware;
			else return NoSuchCharacteristic;
			// A string the beacon lacks fails the read.
			Post(() =>
			{
				if (text != null) b.SystemValue = Encoding.UTF8.GetBytes(text);
				Each(c => c.OnCharacteristicRead(b.Address, t_lp_UUID, text == null ? GattError : 0));
			});
			return 0;
		}

		public int WriteCharacteristic(string t_lp_Address, string t_lp_UUID, byte[] t_Value)
		{
			var error = Linked(t_lp_Address, out var b);
			if (error != 0) return error;
			if (Is(t_lp_UUID, "0000022D") && t_Value.Length == 4 && t_Value[0] == 1 && b.Settings != null)
				WriteDeviceSetting(b, t_Value[1], t_Value[2], t_Value[3]);
			Post(() => Each(c => c.OnCharacteristicWrite(b.Address, t_lp_UUID, 0)));
			if (Is(t_lp_UUID, "0000021D") && t_Value.Length > 0)
				Send(b, t_Value[0] == 1 ? (b.Settings == null ? null : new[] { b.Settings })
					: t_Value[0] == 2 ? b.Readings.Where(q => IsOn(b, q.Key)).Select(q => q.Value).ToArray() : null);
			return 0;
		}

		/// <summary>Device property p of [1, p, b0, b1] lands in the settings block after its length record: mask, TX, interval, channel, period (2 bytes), data count.</summary>
		static void WriteDeviceSetting(Beacon b, byte t_Property, byte t_b0, byte t_b1)
		{
			int[] at = { 0, 1, 2, 3, 4, 6 };
			if (t_Property >= at.Length) return;
			var settings = Hex(b.Settings);
			settings[3 + at[t_Property]] = t_b0;
			if (t_Property == 4) settings[3 + 5] = t_b1;
			b.Settings = Convert.ToHexString(settings);
			if (t_Property != 0) return;
			var advert = Hex(b.Advert);
			advert[10] = t_b0;
			b.Advert = Convert.ToHexString(advert);
		}

		/// <summary>Sensor 2 is always on; sensor n by bit 10 - n of the advertised mask.</summary>
		static bool IsOn(Beacon b, int t_n_Id) => t_n_Id == 2 || (Hex(b.Advert)[10] & (1 << (10 - t_n_Id))) != 0;

		/// <summary>
		/// Streams blocks as [count][each block's length record][the blocks], in 20-byte notifications.
		/// No blocks (a beacon without that data) sends nothing.
		/// </summary>
		void Send(Beacon b, string[] t_Blocks)
		{
			if (t_Blocks == null) return;
			var blocks = t_Blocks.Select(Hex).ToArray();
			var stream = new[] { (byte)blocks.Length }.Concat(blocks.SelectMany(q => q.Take(3))).Concat(blocks.SelectMany(q => q)).ToArray();
			for (int i = 0; i < stream.Length; i += 20)
			{
				var packet = stream.Skip(i).Take(20).ToArray();
				Post(() =>
				{
					b.Value = packet;
					Each(c => c.OnCharacteristicChanged(b.Address, Uuid("0000023D")));
				});
			}
		}

		public byte[] GetCharacteristicValue(string t_lp_Address, string t_lp_UUID) => Find(t_lp_Address)?.Value;
		public byte[] GetSystemCharacteristicValue(string t_lp_Address, string t_lp_UUID) => Find(t_lp_Address)?.SystemValue;
	}
}
