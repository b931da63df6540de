/*
 * Checks the v0 beacon's decoding and encoding rules directly on byte buffers, with no manager or
 * BLE: adverts, the settings block, the queue of pending writes, the encoding helpers, history
 * records, the sensor-on mask and the battery estimate. ProcessSettings reads in download order,
 * the beacon's part first and then each sensor from where the previous one stopped. AssertHistory
 * checks values within 0.05, one period between readings, and the newest stamped within five
 * seconds of now.
 */
using System;
using System.Linq;
using Brinolor.BeaconsLib.Beacons;
using Brinolor.BeaconsLib.Sensors;
using Brinolor.BeaconsLib.Sensors.BPW34S;
using Brinolor.BeaconsLib.Sensors.HDC1010;
using Brinolor.BeaconsLib.Sensors.LIS2DH;
using Brinolor.BeaconsLib.Sensors.LPS22HB;
using Brinolor.BeaconsLib.Sensors.SHT20;
using Brinolor.BeaconsLib.Sensors.SL353;
using Brinolor.BeaconsLib.Sensors.Warning;
using Xunit;
using Setting = Brinolor.BeaconsLib.Beacons.BrinolorBeacon_v0.CBeaconSetting;

namespace Brinolor.Tests
{
	// Rules of the beacon library, on the example beacon's advert, settings and history bytes.
	public class BeaconRulesTests
	{
		const string Advert = "02 01 06 0A FF 59 00 57 03 00 C0 7E 80 64";
		const string Settings = "00 00 12 C0 04 28 07 00 3C 0A 00 02 0A C8 01 03 32 96 00 00 00";
		/// <summary>
		/// Three records, each a three-byte header and one byte per reading: 5 temperature, 25
		/// humidity and 3 photodiode readings.
		/// </summary>
		const string History = "00 00 05 64 65 66 67 68 00 01 05 " +
			"64 65 66 67 68 69 6A 6B 6C 6D 6E 6F 70 71 72 73 74 75 76 77 78 79 7A 7B 7C 00 00 03 00 32 64";

		static byte[] Hex(string s) => Convert.FromHexString(s.Replace(" ", ""));

		static BrinolorBeacon_v0 Beacon(params SensorBaseVM[] sensors) => new BrinolorBeacon_v0("AA:BB:CC:DD:EE:FF", sensors, null);

		static BrinolorBeacon_v0 Example() => Beacon(new HDC1010_Temperature(2, null), new HDC1010_Humidity(3, null), new BPW34S_Photodiode(4, null));

		static Setting Cfg(BrinolorBeacon_v0 b) => (Setting)b.BeaconSetting;

		// As DownloadData_Settings does once the buffer is complete.
		static int ProcessSettings(BrinolorBeacon_v0 b, byte[] buf)
		{
			// Each step returns the position after the bytes it read, and the next sensor starts
			// there.
			int pos = b.ProcessSetting(buf, b.BytesPerMp);
			foreach (var s in b.Sensors)
				pos = s.ProcessSetting(b, pos, buf);
			return pos;
		}

		static float Value(SensorBaseVM s) => ((ISensorItem_DateValue)s.CurrentRead).Value;

		static ISensorItem_DateValue[] Readings(SensorBaseVM s) => s.GetReadingsAs<ISensorItem_DateValue>().ToArray();

		static void AssertHistory(SensorBaseVM s, TimeSpan step, params float[] values)
		{
			var r = Readings(s);
			Assert.Equal(values, r.Select(q => q.Value), (a, e) => Math.Abs(a - e) < 0.05);
			for (int i = 1; i < r.Length; i++)
				Assert.Equal(step, r[i].Date - r[i - 1].Date);
			Assert.InRange(DateTime.UtcNow - r.Last().Date, TimeSpan.Zero, TimeSpan.FromSeconds(5));
		}

		[Fact]
		public void Advert_gives_battery_revision_error_mask_and_one_value_per_enabled_sensor()
		{
			var b = Example();
			b.UpdateAdv(Hex(Advert));
			Assert.Equal(87f, b.BatteryLvl);
			Assert.Equal("3", b.SoftwareRevision);
			Assert.Equal("0", b.ErrorCode);
			Assert.Equal(0xC0, Cfg(b).SensorsON);
			// After the mask come one byte per enabled sensor: 0x7E = 126 gives 126 · 0.3125 −
			// 19.6875 = 19.69 °C, and 0x80 = 128 gives 128 / 255 · 100 = 50.2 %.
			Assert.Equal(19.69f, Value(b.Sensors[0]), 2);
			Assert.Equal(50.2f, Value(b.Sensors[1]), 1);
			Assert.Equal(1398.8f, Value(b.Sensors[2]), 1);

			// Humidity off: the next byte belongs to the photodiode, humidity keeps its last value.
			b.UpdateAdv(Hex("02 01 06 0A FF 59 00 57 03 00 40 80 00"));
			// Mask 0x40 leaves only the photodiode besides ID 2, which is always on, so 0x80 goes
			// to temperature (20.31 °C) and 0x00 to the photodiode.
			Assert.Equal(20.31f, Value(b.Sensors[0]), 2);
			Assert.Equal(50.2f, Value(b.Sensors[1]), 1);
			Assert.Equal(0f, Value(b.Sensors[2]));
		}

		[Theory]
		[InlineData(10, 0x02)]  // calibration sign neither 0 nor 1
		public void Settings_block_with_out_of_range_value_is_refused(int index, byte value)
		{
			var buf = Hex(Settings);
			buf[index] = value;
			Assert.ThrowsAny<Exception>(() => ProcessSettings(Example(), buf));
		}

		[Fact]
		public void Changed_settings_queue_the_worked_example_writes_newest_per_property()
		{
			var b = Example();
			ProcessSettings(b, Hex(Settings));
			var t = ((HDC1010_Temperature)b.Sensors[0]).BeaconSetting;
			Cfg(b).TXPower = 5;
			Cfg(b).PeriodicTask = TimeSpan.FromSeconds(300);
			t.Calibration = -4;
			t.LimitMax = 30;
			((BPW34S_Photodiode)b.Sensors[2]).BeaconSetting.LimitMax = 1400;  // the lux curve's byte 100
			b.SetSensorOn(4, false);
			Cfg(b).TXPower = 7;
			Cfg(b).AdvChannel = 6;  // unchanged: nothing queued
			var writes = b.PendingSettings.Select(p => Convert.ToHexString(new[] { p.ModuleID, p.PropertyID }.Concat(p.Value).ToArray()));
			// TXPower was set twice, so its single entry moves to the end with the newer 07;
			// AdvChannel 6 equals the downloaded value and queues nothing. Each entry is module,
			// property and value bytes.
			Assert.Equal(new[] { "0104012C", "02010104", "0204009F", "04030064", "01008000", "01010700" }, writes);
		}

		[Fact]
		public void Setting_encodings_and_their_inverses()
		{
			Assert.Equal(new byte[] { 7, 0 }, Setting.toTxPower(7));
			Assert.Equal(10, Setting.fromTxPower(10));
			// Intervals count 25 ms steps, rounding down: 1010 ms gives 40, which reads back as
			// 1000 ms; 6400 ms, 256 steps, no longer fits a byte.
			Assert.Equal(new byte[] { 40, 0 }, Setting.toAdvInterval(TimeSpan.FromMilliseconds(1010)));
			Assert.Equal(TimeSpan.FromMilliseconds(1000), Setting.fromAdvInterval(40));
			// Channels are written one higher: 6 becomes 7 and 1 reads back as 0; only 0 to 6 are
			// written and 1 to 7 read.
			Assert.Equal(new byte[] { 7, 0 }, Setting.toChannel(6));
			Assert.Equal(0, Setting.fromChannel(1));
			// The period is two big-endian bytes of seconds: 300 = 0x012C, at most 65535.
			Assert.Equal(new byte[] { 0x01, 0x2C }, Setting.toPeriodicTask(TimeSpan.FromSeconds(300)));
			Assert.Equal(TimeSpan.FromSeconds(65535), Setting.fromPeriodicTask(new byte[] { 0xFF, 0xFF }));
			// The data count is in hundreds: 250 truncates to 2, and 255 reads back as 25500.
			Assert.Equal(new byte[] { 2, 0 }, Setting.toDataCount(250));
			Assert.Equal(25500, Setting.fromDataCount(255));

			Assert.ThrowsAny<Exception>(() => Setting.toTxPower(11));
			Assert.ThrowsAny<Exception>(() => Setting.fromTxPower(11));
			Assert.ThrowsAny<Exception>(() => Setting.toAdvInterval(TimeSpan.FromMilliseconds(6400)));
			Assert.ThrowsAny<Exception>(() => Setting.toAdvInterval(TimeSpan.FromMilliseconds(-25)));
			Assert.ThrowsAny<Exception>(() => Setting.toChannel(7));
			Assert.ThrowsAny<Exception>(() => Setting.toChannel(-1));
			Assert.ThrowsAny<Exception>(() => Setting.fromChannel(0));
			Assert.ThrowsAny<Exception>(() => Setting.fromChannel(8));
			Assert.ThrowsAny<Exception>(() => Setting.toPeriodicTask(TimeSpan.FromSeconds(65536)));
			Assert.ThrowsAny<Exception>(() => Setting.toPeriodicTask(TimeSpan.FromSeconds(-1)));
		}

		[Fact]
		public void GetBytesLen_sums_records_and_moves_one_record()
		{
			var b = Beacon();
			int offset = 1;
			// From offset 1 the three records say 45, 3 and 42 bytes, as 00 02 05 is 2 · 20 + 5;
			// offset moves past one header only, to 4.
			Assert.Equal(45 + 3 + 42, b.GetBytesLen(3, Hex("09 00 02 05 00 00 03 00 02 02"), ref offset));
			Assert.Equal(4, offset);
			offset = 2;
			// A record starting at 2 in a four-byte buffer has no room for its three-byte header.
			Assert.ThrowsAny<Exception>(() => b.GetBytesLen(1, Hex("00 00 02 05"), ref offset));
		}

		[Theory]
		[InlineData(3, 0x80)]
		public void Sensor_on_bit_is_read_and_switched(int id, int bit)
		{
			var b = Beacon();
			Cfg(b).SensorsON = (byte)bit;
			// IDs 2 to 8: with mask 0x80 only ID 3 is on, and ID 2 counts as on whatever the mask.
			Assert.Equal(new[] { 2, id }, Enumerable.Range(2, 7).Where(b.IsSensorOn));
			b.SetSensorOn(id, false);
			Assert.Equal(0, Cfg(b).SensorsON);
			Assert.True(b.IsSensorOn(2));
			// Switching ID 2 off changes neither its state nor the mask.
			b.SetSensorOn(2, false);
			Assert.True(b.IsSensorOn(2));
			Assert.Equal(0, Cfg(b).SensorsON);
			Cfg(b).SensorsON = 0xFC;
			b.SetSensorOn(id, false);
			b.SetSensorOn(id, true);
			Assert.Equal(0xFC, Cfg(b).SensorsON);
		}

		[Fact]
		public void Battery_estimate_follows_settings_and_level()
		{
			var b = Example();
			b.UpdateAdv(Hex(Advert));
			// No estimate before the settings block is processed.
			Assert.Equal(TimeSpan.Zero, b.BatteryRemine);
			ProcessSettings(b, Hex(Settings));
			// 950 / (21.25/60 s + 2.25 mA · 6 / 1000 ms) / 24 · 87 %
			Assert.Equal(93.665, b.BatteryRemine.TotalDays, 0.01);
		}

		[Fact]
		public void History_of_worked_example_is_decoded_oldest_first_one_period_apart()
		{
			var b = Example();
			ProcessSettings(b, Hex(Settings));
			b.UpdateSensorsData(Hex(History), 0);
			var minute = TimeSpan.FromSeconds(60);
			AssertHistory(b.Sensors[0], minute, 11.5625f, 11.875f, 12.1875f, 12.5f, 12.8125f);
			AssertHistory(b.Sensors[1], minute, Enumerable.Range(100, 25).Select(v => v / 255f * 100).ToArray());
			AssertHistory(b.Sensors[2], minute, 0f, 679.4f, 1398.8f);
			Assert.True(b.ConnectionStack.HasDownloadedDataSensors);

			// Humidity off: its block is absent and the next block is the photodiode's.
			b.SetSensorOn(3, false);
			// With humidity off, the two records go to temperature and photodiode.
			b.UpdateSensorsData(Hex("00 00 01 64 00 00 01 00"), 0);
			// Each update replaces a sensor's readings rather than adding to them.
			AssertHistory(b.Sensors[0], minute, 11.5625f);
			Assert.Equal(25, Readings(b.Sensors[1]).Length);
			AssertHistory(b.Sensors[2], minute, 0f);

			// A record that says 5 readings but carries 2 throws.
			Assert.ThrowsAny<Exception>(() => b.Sensors[0].ProcessData(b, 0, Hex("00 00 05 64 65")));
		}

		[Theory]
		[InlineData("LIS2DH_Accelleromet", 0f, 10f)]
		[InlineData("LPS22HB_Pressure", 260f, 651f)]
		[InlineData("SL353_MagneticField", 0f, 100f)]
		[InlineData("SHT20_Temperature_OneByte", -19.6875f, 11.5625f)]
		[InlineData("SHT20_Humidity_OneByte", 0f, 39f)]
		public void One_byte_sensor_history_is_decoded(string type, float at0, float at100)
		{
			SensorBaseVM s = type switch
			{
				"HDC1010_Temperature" => new HDC1010_Temperature(2, null),
				"HDC1010_Humidity" => new HDC1010_Humidity(2, null),
				"BPW34S_Photodiode" => new BPW34S_Photodiode(2, null),
				"LIS2DH_Accelleromet" => new LIS2DH_Accelleromet(2, null),
				"LPS22HB_Pressure" => new LPS22HB_Pressure(2, null),
				"SL353_MagneticField" => new SL353_MagneticField(2, null),
				"SHT20_Temperature_OneByte" => new SHT20_Temperature_OneByte(2, null),
				_ => new SHT20_Humidity_OneByte(2, null),
			};
			var b = Beacon(s);
			b.ProcessSetting(Hex(Settings), 3);
			s.ProcessSetting(b, 0, new byte[4]);
			// Returns 5, the position after the header and two readings; the trailing FF is left
			// unread.
			Assert.Equal(5, s.ProcessData(b, 0, Hex("00 00 02 00 64 FF")));
			AssertHistory(s, TimeSpan.FromSeconds(60), at0, at100);
		}

		[Fact]
		public void Two_byte_sensors_read_pairs_with_period_from_advert()
		{
			var t = new SHT20_Temperature(2, new SHT20_Temperature.CSetting());
			var h = new SHT20_Humidity(3, new SHT20_Humidity.CSetting());
			var b = Beacon(t, h, new Warning(4, null));
			// Each SHT20 reading is two bytes, 80 00 giving 41.01 °C and 56.5 %; this advert also
			// sets the 30 s period that spaces the history.
			b.UpdateAdv(Hex("02 01 06 0A FF 59 00 57 03 00 C0 80 00 80 00 01 00 1E"));
			Assert.Equal(41.01f, Value(t), 2);
			Assert.Equal(56.5f, Value(h), 2);
			// Temperature's record holds 4 bytes, two readings, humidity's 2 bytes, one reading,
			// and the Warning sensor has no record.
			b.UpdateSensorsData(Hex("00 00 04 80 00 80 00 00 00 02 80 00"), 0);
			AssertHistory(t, TimeSpan.FromSeconds(30), 41.01f, 41.01f);
			AssertHistory(h, TimeSpan.FromSeconds(30), 56.5f);

			// An odd byte count: its last byte is no reading, and the next block starts after it.
			b.UpdateSensorsData(Hex("00 00 03 80 00 80 00 00 02 80 00"), 0);
			AssertHistory(t, TimeSpan.FromSeconds(30), 41.01f);
			AssertHistory(h, TimeSpan.FromSeconds(30), 56.5f);
		}
	}
}
