/*
 * Drives the scanner screen end to end by giving HostRun.Run a newline-separated command script
 * and then inspecting the printed output. Screen prints are separated by blank lines, so tests
 * either pick single screens from that split or take the tail that starts at the last occurrence
 * of a marker. Beacon data comes from the repository's sample file, or from a temp copy named
 * through BRINOLOR_BEACONS when a test must change it mid-run. Saved state lives in a per-test
 * data folder that is deleted afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Brinolor.Tests
{
	/// <summary>
	/// The jobs on the scanner screen, each run through the host with the sample beacons:
	/// rescan, search, quick menu, download, details. The scanner's filter and sort rule is
	/// private to ScannerPage and is checked through the search and download jobs.
	/// </summary>
	public class ScannerJobsTests
	{
		/// <summary>The text from the last screen print that holds the marker on.</summary>
		static string Last( string output, string marker ) => output.Substring( output.LastIndexOf( marker ) );

		[Fact]
		public void Rescan_ScansForTheScanTime_AndUpdatesListedBeacons()
		{
			// Between the start scan and the rescan, Hive north comes closer and its battery drops.
			var beacons = Path.GetTempFileName();
			// The host reads this temp copy, so the callback can rewrite it without touching the
			// repository's sample; overwrite is needed because GetTempFileName already created the
			// file.
			File.Copy( Path.Combine( HostRun.RepoRoot(), "stubs", "data", "beacons.json" ), beacons, true );
			try
			{
				// The awaited callback rewrites the copy: Hive north's rssi goes from -58 to -49
				// and part of its data bytes changes, so only a rescan can show the new row.
				var output = HostRun.Run( "await 1B:02\nwait 11\nshow\nrefresh lvBeacons\nwait 2\nshow\nwait 11\nshow\nquit\n",
					new Dictionary<string, string> { { "BRINOLOR_BEACONS", beacons } }, awaited: _ => File.WriteAllText( beacons,
					File.ReadAllText( beacons ).Replace( "\"rssi\": -58", "\"rssi\": -49" ).Replace( "59 00 57 03", "59 00 3C 03" ) ) );

				var screens = output.Split( "\n\n" );
				// The last screen still showing -58 dBm is the state before the rescan, with the
				// original 87 % battery.
				Assert.Contains( "C4:4F:33:0A:1B:01 | 87 %", Array.FindLast( screens, s => s.Contains( "Hive north | -58 dBm" ) ) );
				// The first screen showing -49 dBm is printed while the refresh is still running.
				Assert.Contains( "refreshing", Array.Find( screens, s => s.Contains( "Hive north | -49 dBm" ) ) );
				var after = Last( output, "list lvBeacons" );
				Assert.DoesNotContain( "refreshing", after );
				// Once the scan time has passed, the row carries both the new signal and the lower
				// battery, and the list still holds the sample's two beacons.
				Assert.Contains( "Hive north | -49 dBm | C4:4F:33:0A:1B:01 | 60 %", after );
				Assert.Contains( "(2 rows)", after );
			}
			finally
			{
				File.Delete( beacons );
			}
		}

		[Fact]
		public void Search_KeepsMatchingRowsInAnyCase_AndTheTextStaysAfterARestart()
		{
			// A fresh folder keeps saved search text from other runs out of this test.
			var data = Path.Combine( Path.GetTempPath(), "brinolor-" + Guid.NewGuid().ToString( "N" ) );
			try
			{
				var first = HostRun.Run( "await 1B:02\nwait 1\ntype tbSearchBar 1b:01\nshow\ntype tbSearchBar SOUTH\nwait 1\nshow\nquit\n", dataFolder: data );
				var byMac = first.Substring( first.LastIndexOf( "tbSearchBar: 1b:01" ) );
				// Cuts the output down to the single screen printed after typing the lower-case
				// MAC, which must still match the upper-case address.
				byMac = byMac.Substring( 0, byMac.IndexOf( "\n\n" ) );
				Assert.Contains( "Hive north", byMac );
				Assert.DoesNotContain( "Hive south", byMac );
				var byName = Last( first, "tbSearchBar: SOUTH" );
				Assert.Contains( "Hive south", byName );
				Assert.DoesNotContain( "Hive north", byName );

				// The second run uses the same folder but types nothing, so the filter can only
				// come from the text saved by the first run.
				var second = HostRun.Run( "await 1B:02\nwait 1\nshow\nquit\n", dataFolder: data );
				var restarted = Last( second, "tbSearchBar" );
				Assert.StartsWith( "tbSearchBar: SOUTH", restarted );
				Assert.Contains( "(1 rows", restarted );
				Assert.Contains( "C4:4F:33:0A:1B:02", restarted );
				Assert.DoesNotContain( "C4:4F:33:0A:1B:01", restarted );
			}
			finally
			{
				Directory.Delete( data, true );
			}
		}

		[Fact]
		public void QuickMenu_OpensOnARow_StartsTheDownload_AndBackClosesIt()
		{
			// Tapping row 0 opens the quick menu and starts a download; "await above" waits until
			// the downloaded alerts appear.
			var output = HostRun.Run( "await 1B:02\nwait 1\nrow lvBeacons 0\nshow\nawait above\nwait 1\nshow\nback\nshow\nquit\n" );
			var screens = output.Split( "\n\n" );

			var opened = Array.Find( screens, s => s.Contains( "[Analytics]" ) );
			Assert.Contains( "Alerts\nHive north\nDownload the beacon's data first", opened );
			Assert.Matches( "Hive north .*\\| (Working|Connecting|Discovering services|Downloading data)", opened );
			// The first and last screens with the menu show it before and after the download.
			var loaded = Array.FindLast( screens, s => s.Contains( "[Analytics]" ) );
			Assert.Contains( "above", loaded );
			Assert.DoesNotContain( "Download the beacon's data first", loaded );
			Assert.DoesNotContain( "[Analytics]", Last( output, "== ScannerPage" ) );
		}

		[Fact]
		public void Download_ShowsProgress_ListsScriptAlerts_AndRefusesASecondTapWhileBusy()
		{
			// Tapping the toolbar download while row 1's menu download is running triggers the
			// busy alert, which "tap OK" dismisses.
			var output = HostRun.Run( "await 1B:02\nwait 1\nrow lvBeacons 1\ntap btToolbarDownload\nshow\ntap OK\nawait above\nwait 1\nshow\n" +
				"tap Analytics\nwait 1\ntap Download data\nwait 6\nquit\n" );

			Assert.Contains( "[alert] Beacon busy\n  The beacon is already processing another operation.", output );
			Assert.Matches( "Hive south .*\\| Downloading data", output );
			// Downloaded: the row's marker turns green and the row sorts above the stronger beacon.
			var menu = Last( output, "== ScannerPage" );
			menu = menu.Substring( 0, menu.IndexOf( "\n\n" ) );
			// Hive south is now first despite its weaker signal, because it has been downloaded.
			Assert.Contains( "  0: marker #FF9BC442 | Hive south", menu );
			Assert.Contains( "  1: marker #FFCFCDCE | Hive north", menu );
			// Hive south's temperature (limits 21-23 °C) and humidity (35-37 %) runs.
			Assert.Contains( "19.1°C | 1.9°C below", menu );
			Assert.Contains( "26.9°C | 3.9°C above", menu );
			Assert.Contains( "43.1% | 6.1% above", menu );
			Assert.Contains( "31.4% | 3.6% below", menu );
			// The details page's download names its steps in the status bar.
			var details = output.Substring( output.IndexOf( "== Alerts ==" ) );
			Assert.Matches( "\n(Connecting|Discovering services|Downloading data)\n", details );
		}

		[Fact]
		public void Details_OpensFromTheMenu_WithAlertsReadingsAndGeneralTabs()
		{
			var output = HostRun.Run( "await 1B:02\nwait 1\nrow lvBeacons 0\nawait above\nwait 1\ntap Analytics\nwait 1\nshow\ntap Readings\nshow\ntap General\nshow\nquit\n" );

			// The asterisk marks the selected tab, and Alerts is selected when the page opens.
			Assert.Contains( "== Alerts ==\ntabs: [Alerts]* [Readings] [General]\ntoolbar: [Download data]", output );
			Assert.Contains( "== Readings ==\ntabs: [Alerts] [Readings]* [General]", output );
			Assert.Contains( "list dgReadings (36 rows)", Last( output, "== Readings ==" ) );
			var general = Last( output, "== General ==" );
			Assert.Contains( "C4:4F:33:0A:1B:01", general );
			Assert.Contains( "[Read system info]", general );
		}
	}
}
