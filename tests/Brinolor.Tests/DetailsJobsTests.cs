using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Brinolor.Tests
{
	/// <summary>
	/// The alerts and readings tabs and the alert details through the host: the details page of the sample beacon "Hive north"
	/// (reached by its quick menu's Analytics button after the download). A line "#" in a script
	/// prints "unknown command: #", which splits the output into steps.
	/// </summary>
	public class DetailsJobsTests
	{
		// Scanned, menu opened, downloaded (an alert listed), details open, graph drawn.
		internal const string ToDetails = "await 1B:02\nrow lvBeacons 0\nawait 2.6°C below\ntap Analytics\nawait ( 36 )\nwait 1\n";

		internal static string[] Steps(string output) => output.Split("unknown command: #");

		/// <summary>The last screen printed in a step.</summary>
		internal static string Screen(string step) => step.Substring(step.LastIndexOf("== "));

		/// <summary>
		/// A test-made beacon "Five" with five switchable sensors, four on, whose history block is
		/// broken (record says 2 readings, holds 3), so every data download fails.
		/// </summary>
		internal static Dictionary<string, string> FiveSensorBeacon()
		{
			var folder = Directory.CreateTempSubdirectory("brinolor-five").FullName;
			File.WriteAllText(Path.Combine(folder, "beacons.json"), @"[{""address"":""AA:00:00:00:00:05"",""rssi"":-50,
				""advert"":""02 01 06 0A FF 59 00 57 03 00 F0 7E 80 64 40 05"",
				""settings"":""00 00 1B F0 04 28 07 00 3C 0A 00 02 0A C8 01 03 32 96 00 00 00 00 00 00 00 00 00 00 00 00"",
				""readings"":{""2"":""00 00 02 64 65 66""},""model"":""Hive"",""serial"":""S-5"",""hardware"":""1.2"",""firmware"":""3.0.4""}]");
			File.WriteAllText(Path.Combine(folder, "BeaconWebModel.json"), @"[{""id"":""AA:00:00:00:00:05"",""name"":""Five"",""beaconVersion"":""Version0"",
				""sensor2"":""HDC1010_Temperature"",""sensor3"":""HDC1010_Humidity"",""sensor4"":""BPW34S_Photodiode"",
				""sensor5"":""LPS22HB_Pressure"",""sensor6"":""LIS2DH_Accelleromet"",""sensor7"":""SL353_MagneticField""}]");
			return new Dictionary<string, string> { ["BRINOLOR_BEACONS"] = Path.Combine(folder, "beacons.json"), ["BRINOLOR_MOBILE_SERVICE"] = folder };
		}

		static double ShownMinutes(string screen)
		{
			var m = Regex.Match(screen, @"axis Bottom: (\d\d):(\d\d) \.\. (\d\d):(\d\d)");
			Assert.True(m.Success, screen);
			int At(int g) => int.Parse(m.Groups[g].Value) * 60 + int.Parse(m.Groups[g + 1].Value);
			return (At(3) - At(1) + 1440) % 1440;
		}

		[Fact]
		public void AlertsTab_DrawsThePickedSensorWithLimits_ZoomsToATappedAlert_ResetsAndGoesFullScreen()
		{
			var s = Steps(HostRun.Run(ToDetails + "show\n#\npick dpSensors 1\nwait 4\n#\nrow lvAlerts 0\nwait 4\n#\n" +
				"tap btGraphReset\nwait 1\n#\npick dpSensors 1\nwait 4\n#\ntap btGraphFullScreen\nwait 2\n#\nback\nwait 2\n#\nquit\n", timeoutSeconds: 150));

			var temperature = Screen(s[0]);
			Assert.Contains("series \"HDC1010_Temperature ( 36 )\": 36 points", temperature);
			Assert.Contains("LineAnnotation \"\" Y=23", temperature);
			Assert.Contains("LineAnnotation \"\" Y=21", temperature);
			Assert.Contains("list lvAlerts (5 rows)", temperature);
			Assert.Contains("43.1% | 6.1% above", temperature);

			var humidity = Screen(s[1]);
			Assert.Contains("series \"HDC1010_Humidity ( 36 )\"", humidity);
			Assert.Contains("LineAnnotation \"\" Y=37", humidity);

			// Alert 0 is a 5-minute temperature run: the picker goes back and the axis shows it, 1 min each side.
			var zoomed = Screen(s[2]);
			Assert.Contains("dpSensors: Temperature", zoomed);
			Assert.Equal(7, ShownMinutes(zoomed));
			Assert.True(ShownMinutes(Screen(s[3])) >= 30, s[3]);
			// A later rebuild (another sensor picked) keeps the reset, not the old alert's zoom.
			Assert.Contains("HDC1010_Humidity", Screen(s[4]));
			Assert.True(ShownMinutes(Screen(s[4])) >= 30, s[4]);

			var popup = Screen(s[5]);
			Assert.StartsWith("== AlertsPageGrap_Popup", popup);
			Assert.Contains("series \"HDC1010_Humidity ( 36 )\"", popup);
			var back = Screen(s[6]);
			Assert.StartsWith("== Alerts", back);
			Assert.Contains("plot Graph", back);
		}

		[Fact]
		public void AlertsTab_WithoutData_ItsDownloadButtonDownloads()
		{
			var beacon = FiveSensorBeacon();
			var s = Steps(HostRun.Run("await :05\nrow lvBeacons 0\nawait [toast]\ntap Analytics\nwait 2\n#\ntap Download\nwait 6\n#\nquit\n", beacon));
			Directory.Delete(beacon["BRINOLOR_MOBILE_SERVICE"], true);

			Assert.Single(Regex.Matches(s[0], @"\[toast\] Error : AA:00:00:00:00:05"));
			Assert.Contains("Download the beacon's data first", Screen(s[0]));
			Assert.Contains("[Download]", Screen(s[0]));
			Assert.Contains("Downloading data", s[1]);
			Assert.Contains("[toast] Error : AA:00:00:00:00:05", s[1]);
		}

		[Fact]
		public void ReadingsTab_ListsThePickedSensorNewestFirstInLocalTime_MarkingReadingsInAlerts()
		{
			var s = Steps(HostRun.Run(ToDetails + "tap Readings\nwait 3\n#\npick dpSensors 1\nwait 3\n#\nquit\n"));

			var rows = Regex.Matches(Screen(s[0]), @"\n  \d+: (\S+ \S+) \| ([\d.]+) \| °C( \| \(#FFFF4D32\))?")
				.Select(m => (At: DateTime.ParseExact(m.Groups[1].Value, "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture),
					Value: float.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture), Marked: m.Groups[3].Success)).ToList();
			Assert.Equal(36, rows.Count);
			Assert.InRange(DateTime.Now - rows[0].At, TimeSpan.Zero, TimeSpan.FromMinutes(2));
			Assert.All(rows.Skip(1).Zip(rows), p => Assert.Equal(TimeSpan.FromMinutes(1), p.Second.At - p.First.At));
			// The three temperature alerts (limits 21..23) cover 4 + 6 + 6 readings.
			Assert.Equal(16, rows.Count(r => r.Marked));
			Assert.All(rows.Where(r => r.Marked), r => Assert.True(r.Value > 23 || r.Value < 21, r.ToString()));

			Assert.Contains("dpSensors: Humidity", Screen(s[1]));
			Assert.Equal(36, Regex.Matches(Screen(s[1]), @"\| [\d.]+ \| %").Count);
		}

		[Fact]
		public void AlertRowDetailsButton_ShowsTheAlertsFiguresAndGraph_BackCloses()
		{
			var s = Steps(HostRun.Run(ToDetails + "tap btAnalitics\nwait 2\n#\nback\nwait 1\n#\nquit\n"));

			var details = Screen(s[0]);
			Assert.StartsWith("== AlertDetails", details);
			foreach (var text in new[] { "Over temperature", "5 minutes", "Start : ", "End : ", "Min : 23.75", "Max : 25.94", "Avg : 24.84", "Med : 24.84", "plot" })
				Assert.Contains(text, details);
			Assert.StartsWith("== Alerts", Screen(s[1]));
		}
	}
}
