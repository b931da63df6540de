/*
 * Scripts the host from the details page that ToDetails reaches, then checks the General tab and
 * the alert thresholds using the step splitting and Screen helpers. The threshold test keeps its
 * data folder across two host runs, which shows that the edited limits persist.
 */
using System.IO;
using Xunit;
using static Brinolor.Tests.DetailsJobsTests;

namespace Brinolor.Tests
{
	/// <summary>Jobs through the host: the General tab and the alert thresholds.</summary>
	public class DetailsSettingsJobsTests
	{
		[Fact]
		public void GeneralTab_ReadsSystemInfo_AppliesASwitchedSensor_WhichALaterDownloadShows()
		{
			// Step 0 reads system info, step 1 switches sensor 1 off and applies it, and step 2
			// downloads again; the longer timeout covers the waits.
			var s = Steps(HostRun.Run(ToDetails + "tap General\nwait 1\ntap Read system info\nawait HS-000101\nwait 1\n#\n" +
				"toggle swIsOn 1\nwait 1\ntap Apply\nwait 6\n#\ntap Download data\nwait 12\n#\nquit\n", timeoutSeconds: 150));

			var info = Screen(s[0]);
			foreach (var text in new[] { "Hive north", "C4:4F:33:0A:1B:01", "Model: BRINOLOR Hive Sensor", "Serial number: HS-000101", "Hardware: 1.2", "Firmware: 3.0.4", "0: Humidity | swIsOn: on", "1: Light | swIsOn: on" })
				Assert.Contains(text, info);
			Assert.Contains("Writing settings", s[1]);
			// Applying must write the settings without reading the system info again.
			Assert.DoesNotContain("Reading system info", s[1]);
			Assert.Contains("Downloading data", s[2]);
			Assert.Contains("1: Light | swIsOn: off", Screen(s[2]));
		}

		[Fact]
		public void GeneralTab_SwitchBeforeSettingsDownloadDoesNotThrow_AFifthSensorOnIsRefused()
		{
			var beacon = FiveSensorBeacon();
			// Toggling switch 0 twice before the settings are downloaded must not throw. Switching
			// on sensor 4, while four are already on, must be refused.
			var s = Steps(HostRun.Run("await :05\nrow lvBeacons 0\ntap Analytics\ntap General\ntoggle swIsOn 0\ntoggle swIsOn 0\nwait 10\n#\n" +
				"toggle swIsOn 4\nwait 1\n#\ntap OK\nwait 1\n#\nquit\n", beacon));
			Directory.Delete(beacon["BRINOLOR_MOBILE_SERVICE"], true);

			// Four steps means every "#" was echoed, so the host survived the early toggles.
			Assert.Equal(4, s.Length);
			Assert.Contains("3: Accelerometer | swIsOn: on", Screen(s[0]));
			Assert.Contains("Too many sensors", s[1]);
			// After the refusal is dismissed, sensor 4 stays off.
			Assert.Contains("4: Magnetic field | swIsOn: off", Screen(s[2]));
		}

		[Fact]
		public void AlertThresholds_EditingRecomputesTheAlerts_AndTheyStayAfterRestart()
		{
			var data = Directory.CreateTempSubdirectory("brinolor-data").FullName;
			try
			{
				// Each edit gets its own step: maximum 25, then a minimum period of 4, then a
				// minimum of 30.
				var s = Steps(HostRun.Run(ToDetails + "#\ntype tbMax 25\nwait 4\n#\ntype tbMinPeriod 4\nwait 4\n#\ntype tbMin 30\nwait 2\nquit\n", dataFolder: data));
				Assert.Contains("Y=23", Screen(s[0]));
				// 25.9 against the old maximum of 23 is 2.9 above, and against 25 it becomes 0.9
				// above.
				Assert.Contains("25.9°C | 2.9°C above | 29 minutes ago | 5 minutes", Screen(s[0]));
				Assert.Contains("Y=25", Screen(s[1]));
				Assert.Contains("25.9°C | 0.9°C above", Screen(s[1]));
				Assert.DoesNotContain("°C above", Screen(s[2]));
				Assert.Contains("18.4°C | 2.6°C below", Screen(s[2]));

				// Limits 25..25 now: the alerts listed are below ones.
				var restarted = HostRun.Run(ToDetails.Replace("2.6°C below", "°C below") + "show\nquit\n", dataFolder: data);
				// The deviation shown after the restart differs, so the first await matches only
				// the unit and the word "below".
				var screen = Screen(restarted);
				Assert.Contains("tbMax: 25", screen);
				// A minimum above the maximum was stored as the maximum, as its field showed.
				Assert.Contains("tbMin: 25", screen);
				Assert.Contains("tbMinPeriod: 4", screen);
				Assert.DoesNotContain("°C above", screen);
			}
			finally
			{
				// The host keeps a data folder it was given, so the test removes it.
				Directory.Delete(data, true);
			}
		}
	}
}
