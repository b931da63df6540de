/*
 * Scripts the host through the quick menu's export and the side menu, then checks the printed
 * screens, alert lines and mail lines. The export tests also read the files written under a data
 * folder they create and delete themselves. Several tests judge ordering by comparing string
 * indices in the output. The language test runs the host twice on one folder, so the stored choice
 * applies at the next start.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using Xunit;

namespace Brinolor.Tests
{
	/// <summary>
	/// Export from the quick menu and the CSV format of the side menu, started by the host with the
	/// sample beacons; the data folder is kept to read the written files.
	/// </summary>
	public class ExportJobsTests
	{
		/// <summary>
		/// A unique temp folder; HostRun does not delete a folder it is given.
		/// </summary>
		internal static string NewData() => Directory.CreateDirectory( Path.Combine( Path.GetTempPath(), "brinolor-" + Guid.NewGuid().ToString( "N" ) ) ).FullName;

		/// <summary>The last screen the host printed (from its last "== Page ==" or "[alert]" line).</summary>
		internal static string LastScreen( string output ) => output.Substring( Math.Max( output.LastIndexOf( "== " ), output.LastIndexOf( "[alert]" ) ) );

		/// <summary>
		/// Opens the first beacon's quick menu, waits for its alert text, taps Export and prints
		/// the screen that results.
		/// </summary>
		const string Export = "row lvBeacons 0\nawait above\nwait 1\ntap Export\nwait 4\nshow\n";

		/// <summary>Reads the beacon's CSVs and checks their shape; returns the data rows of each.</summary>
		static Dictionary<string, string[]> Csvs( string data, string dateFormat, char mark )
		{
			// The CSVs are written to a folder named after the beacon, under the exports folder.
			var folder = Path.Combine( data, "external", "BRINOLOR.Exports", "Hive north" );
			var files = Directory.GetFiles( folder ).ToDictionary( Path.GetFileName, f => File.ReadAllLines( f ) );
			// Exactly these five files must exist, compared by sorted name.
			Assert.Equal( new[] { "Humidity.csv", "HumidityScriptAlert.csv", "Lux.csv", "Temperature.csv", "TemperatureScriptAlert.csv" }, files.Keys.OrderBy( q => q ) );
			foreach( var file in files )
			{
				Assert.Equal( "sep=;", file.Value[0] );
				// The first line sets the separator; alert files then carry a Start;End header and
				// the others Time;Value.
				Assert.Equal( file.Key.Contains( "Alert" ) ? "Start;End;Max;Min;Av;Median" : "Time;Value", file.Value[1] );
				Assert.True( file.Value.Length > 2, file.Key );
				foreach( var row in file.Value.Skip( 2 ) )
				{
					var cells = row.Split( ';' );
					var date = DateTime.ParseExact( cells[0], dateFormat, CultureInfo.InvariantCulture );
					// The first cell must parse in the chosen date format and lie within a day of
					// now.
					Assert.True( Math.Abs( ( date - DateTime.UtcNow ).TotalDays ) < 1, row );
					// Alert rows start with two dates, so the check skips them. With ',' the
					// pattern accepts "23,75" and rejects "23.75".
					Assert.All( cells.Skip( file.Key.Contains( "Alert" ) ? 2 : 1 ), cell => Assert.Matches( @"^-?\d+(\" + mark + @"\d+)?$", cell ) );
				}
			}
			// The first temperature reading must have exactly two decimals.
			Assert.Matches( @"^\d+\" + mark + @"\d\d$", files["Temperature.csv"][2].Split( ';' )[1] );
			// Returns each file's rows without its two header lines.
			return files.ToDictionary( q => q.Key, q => q.Value.Skip( 2 ).ToArray() );
		}

		[Fact]
		public void Export_WritesTheCsvsZipsThemAndMailsTheZip_ThenClosesThePopup()
		{
			var data = NewData();
			try
			{
				var output = HostRun.Run( "await 1B:02\nwait 1\n" + Export, dataFolder: data );

				var popup = output.Substring( output.IndexOf( "== ExportingProgressPopup ==" ) );
				// Checks the popup text before the mail line; dropping '\r' makes the check
				// independent of line endings.
				Assert.Contains( "Date format\nMM/dd/yyyy HH:mm:ss\nDecimal mark\n.\n", popup.Substring( 0, popup.IndexOf( "[mail]" ) ).Replace( "\r", "" ) );
				var rows = Csvs( data, "MM/dd/yyyy HH:mm:ss", '.' );
				Assert.Equal( 3, rows["TemperatureScriptAlert.csv"].Length );
				Assert.Equal( 2, rows["HumidityScriptAlert.csv"].Length );

				var zip = Path.Combine( data, "external", "BRINOLOR.Exports", "Zipped", "Zipped.zip" );
				using( var archive = ZipFile.OpenRead( zip ) )
					Assert.Equal( rows.Keys.OrderBy( q => q ), archive.Entries.Select( q => q.FullName ).OrderBy( q => q ) );
				Assert.Contains( "[mail] subject: Hive north (", output );
				// The attachment line must give the zip's path and its current size in bytes.
				Assert.Contains( "[mail] attachment: " + zip + " (application/zip, " + new FileInfo( zip ).Length + " bytes)", output );
				Assert.StartsWith( "== ScannerPage ==", LastScreen( output ) );
			}
			finally
			{
				Directory.Delete( data, true );
			}
		}

		[Fact]
		public void Export_ThatCannotWrite_ShowsTheErrorDialogAndClosesThePopup()
		{
			var data = NewData();
			try
			{
				// A file where the exports folder should be.
				Directory.CreateDirectory( Path.Combine( data, "external" ) );
				// A plain file at the exports path blocks the folder from being created, which
				// makes the export fail.
				File.WriteAllText( Path.Combine( data, "external", "BRINOLOR.Exports" ), "" );

				var output = HostRun.Run( "await 1B:02\nwait 1\n" + Export + "tap OK\n", dataFolder: data );

				Assert.Contains( "== ExportingProgressPopup ==", output );
				Assert.Contains( "[alert] Export failed", output );
				Assert.DoesNotContain( "[mail]", output );
				Assert.StartsWith( "== ScannerPage ==", LastScreen( output ) );
			}
			finally
			{
				Directory.Delete( data, true );
			}
		}

		[Fact]
		public void CsvFormat_ChosenInTheSideMenu_IsUsedByTheNextExport()
		{
			var data = NewData();
			try
			{
				// picker1 0 and picker2 1 choose day-first dates and a comma mark, then the format
				// is applied and the export runs.
				var output = HostRun.Run( "await 1B:02\nwait 1\nmenu\ntap CSV\npick picker1 0\npick picker2 1\ntap OK\nshow\nmenu\n" + Export, dataFolder: data );

				var chosen = output.IndexOf( "picker2: dd/MM/yyyy HH:mm:ss" );
				// The picked format must be printed, and the side menu must be shown again after
				// it.
				Assert.True( chosen > 0 && output.IndexOf( "== Master ==", chosen ) > 0, output );
				var popup = output.Substring( output.IndexOf( "== ExportingProgressPopup ==" ) );
				Assert.Contains( "Date format\ndd/MM/yyyy HH:mm:ss\nDecimal mark\n,\n", popup.Replace( "\r", "" ) );
				var rows = Csvs( data, "dd/MM/yyyy HH:mm:ss", ',' );
				// The third cell, Max, of the first temperature alert row must use the comma.
				Assert.Contains( ",", rows["TemperatureScriptAlert.csv"][0].Split( ';' )[2] );
			}
			finally
			{
				Directory.Delete( data, true );
			}
		}
	}

	/// <summary>
	/// The side menu's scan time, language, About and feedback, leaving the app, and the location
	/// prompt, started by the host with the sample beacons.
	/// </summary>
	public class MenuJobsTests
	{
		/// <summary>
		/// The last printed state of the beacon list; while a scan is running it ends in
		/// "refreshing):".
		/// </summary>
		static string LastListLine( string text ) => text.Split( '\n' ).Last( q => q.StartsWith( "list lvBeacons" ) );

		[Fact]
		public void ScanTime_MenuShowsWhatTheScanUses_AndAPickedTimeIsStoredForTheNextScan()
		{
			// The first menu pair only opens and closes the menu, to print the default time. The
			// list is then pulled and checked 6 s later, and again after picking 3 s and waiting 5
			// s.
			var output = HostRun.Run( "await 1B:02\nwait 11\nmenu\nmenu\nrefresh lvBeacons\nwait 6\nshow\nmenu\npick picker1 0\nmenu\nrefresh lvBeacons\nwait 5\nshow\n" );

			var first = output.IndexOf( "== Master ==" );
			var pick = output.IndexOf( "picker1: 3 sec" );
			Assert.True( first >= 0 && pick > first, output );
			// The 200 characters after the first menu print must show the default of 10 s.
			Assert.Contains( "picker1: 10 sec", output.Substring( first, 200 ) );
			// 6 s after a pull the default scan (10 s) still runs.
			Assert.EndsWith( "refreshing):", LastListLine( output.Substring( 0, pick ) ).TrimEnd() );
			// 5 s after a pull with 3 s picked it has ended.
			var picked = output.Substring( pick );
			Assert.Contains( "refreshing):", picked );
			Assert.DoesNotContain( "refreshing", LastListLine( picked ) );
		}

		[Fact]
		public void Language_PolishAsksForARestart_AfterWhichTextsAndDatesArePolish()
		{
			var data = ExportJobsTests.NewData();
			try
			{
				// The first run picks Polish, and the second run uses the same folder, so the
				// choice applies at start-up.
				var first = HostRun.Run( "await 1B:02\nwait 1\nmenu\npick picker2 1\n", dataFolder: data );
				var second = HostRun.Run( "await 1B:02\nwait 1\nrow lvBeacons 0\nwait 10\nmenu\n", dataFolder: data );

				// The restart alert must follow the picker line printed before the change.
				Assert.True( first.IndexOf( "[alert] Restart needed" ) > first.IndexOf( "picker2: English" ), first );
				Assert.DoesNotContain( "[alert]", second );
				var menu = second.Substring( second.LastIndexOf( "== Master ==" ) );
				Assert.Contains( "Język", menu );
				Assert.Contains( "picker2: Polski", menu );
				// Relative times are humanized in Polish after the restart.
				Assert.Matches( @"przed \d+ minutami", second );
			}
			finally
			{
				Directory.Delete( data, true );
			}
		}

		[Fact]
		public void About_ChosenTwice_IsOnTheDetailStackOnce()
		{
			var output = HostRun.Run( "await 1B:02\nwait 1\nmenu\ntap About\nmenu\ntap About\nshow\nback\n" );

			// After About is opened twice, one back must lead to the scanner, which shows that
			// only one About page was pushed.
			var about = output.Substring( output.LastIndexOf( "== AboutPage ==" ) );
			Assert.Contains( "BRINOLOR Hive Sensor App", about );
			Assert.StartsWith( "== ScannerPage ==", ExportJobsTests.LastScreen( output ) );
		}

		[Fact]
		public void SendFeedback_AsksForTheFeedbackScreen()
		{
			var output = HostRun.Run( "await 1B:02\nwait 1\nmenu\ntap Send feedback\n" );

			Assert.Contains( "[feedback] feedback screen requested", output );
		}

		[Fact]
		public void Back_OnTheScannerAsksToLeave_NoStays_YesEnds_AndWithTheQuickMenuOnlyClosesIt()
		{
			// The script waits two minutes at the end: only an app that ends itself is done within 80 s.
			var output = HostRun.Run( "await 1B:02\nwait 1\nback\ntap No\nrow lvBeacons 0\nawait above\nwait 1\nback\nshow\nback\ntap Yes\nwait 120\n", timeoutSeconds: 80 );

			// The first exit prompt must come before any quick menu is printed.
			var firstAsk = output.IndexOf( "[alert] Exit" );
			var menu = output.LastIndexOf( "[Export]" );
			// Searched after the last quick-menu print, so the prompt found is the one answered
			// with Yes.
			var lastAsk = output.IndexOf( "[alert] Exit", menu );
			Assert.True( firstAsk > 0 && firstAsk < output.IndexOf( "[Export]" ), output );
			// The back with the quick menu open shows the scanner without it, the next one asks.
			Assert.True( lastAsk > 0, output );
			Assert.Contains( "== ScannerPage ==", output.Substring( menu, lastAsk - menu ) );
		}

		[Fact]
		public void LocationOff_ShowsTheGeolocationDialog_ItsButtonClosesIt()
		{
			// This variable makes the host report location services as off at start.
			var output = HostRun.Run( "await Location is off\ntap OK\n", new Dictionary<string, string> { { "BRINOLOR_LOCATION_OFF", "1" } } );

			Assert.Contains( "[dialog] Location is off", output );
			Assert.StartsWith( "== ScannerPage ==", ExportJobsTests.LastScreen( output ) );
		}
	}
}
