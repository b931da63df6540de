using System.Collections.Generic;
using Xunit;

namespace Brinolor.Tests
{
	/// <summary>
	/// The start job: the app started by the Android stand-in host with the sample beacons and
	/// catalogue, in a fresh data folder.
	/// </summary>
	public class AppStartTests
	{
		[Fact]
		public void Start_ShowsTheScannerListingExactlyTheCataloguedBeacons_ByRssi()
		{
			var output = HostRun.Run( "await 1B:02\nwait 2\nshow\nquit\n" );
			var screen = output.Substring( output.LastIndexOf( "lvBeacons" ) );

			var north = screen.IndexOf( "C4:4F:33:0A:1B:01" );
			var south = screen.IndexOf( "C4:4F:33:0A:1B:02" );
			Assert.True( north >= 0 && south > north, screen );
			Assert.Contains( "Hive north", screen );
			Assert.Contains( "-58 dBm", screen );
			Assert.Contains( "87 %", screen );
			Assert.DoesNotContain( "C4:4F:33:0A:1B:03", output );
		}

		[Fact]
		public void Start_WithPermissionsDenied_ShowsTheDialogAndEndsOnOk()
		{
			// The script waits a minute after OK: only an app that ends itself is done within 45 s.
			var output = HostRun.Run( "await Permissions needed\ntap OK\nwait 60\n",
				new Dictionary<string, string> { { "BRINOLOR_DENY_PERMISSIONS", "1" } }, 45 );

			Assert.Contains( "Permissions needed", output );
			Assert.DoesNotContain( "lvBeacons", output );
		}
	}
}
