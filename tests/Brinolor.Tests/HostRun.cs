using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Brinolor.Tests
{
	/// <summary>
	/// Starts the Android stand-in host (AndroidHost.dll, built beside this test run) as a child
	/// process in a fresh data folder, feeds it a command script and returns what it printed.
	/// </summary>
	public static class HostRun
	{
		/// <param name="dataFolder">Kept after the run (for a restart with it); null = a fresh one, deleted after.</param>
		public static string Run( string script, IDictionary<string, string> env = null, int timeoutSeconds = 120, string dataFolder = null, Action<string> awaited = null )
		{
			var root = RepoRoot();
			var configuration = new DirectoryInfo( Path.TrimEndingDirectorySeparator( AppContext.BaseDirectory ) ).Parent.Name;
			var host = Path.Combine( root, "stubs", "AndroidHost", "bin", configuration, "net10.0", "AndroidHost.dll" );
			var data = dataFolder ?? Path.Combine( Path.GetTempPath(), "brinolor-" + Guid.NewGuid().ToString( "N" ) );
			Directory.CreateDirectory( data );

			var info = new ProcessStartInfo( "dotnet", "\"" + host + "\"" )
			{
				WorkingDirectory = root,
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			info.Environment["BRINOLOR_DATA"] = data;
			// The sample beacons and catalogue, whatever another test has set in this process.
			info.Environment["BRINOLOR_BEACONS"] = Path.Combine( root, "stubs", "data", "beacons.json" );
			info.Environment["BRINOLOR_MOBILE_SERVICE"] = Path.Combine( root, "stubs", "data" );
			if( env != null )
				foreach( var pair in env )
					info.Environment[pair.Key] = pair.Value;

			try
			{
				using var process = Process.Start( info );
				var output = new StringBuilder();
				process.OutputDataReceived += ( s, e ) => { lock( output ) output.AppendLine( e.Data ); };
				process.BeginOutputReadLine();
				var errors = process.StandardError.ReadToEndAsync();
				var deadline = DateTime.Now.AddSeconds( timeoutSeconds );
				// "await <text>" holds the script back until the screen has shown the text (or the run times out).
				foreach( var line in script.Split( '\n' ) )
				{
					if( line.Length == 0 )
						continue;
					if( !line.StartsWith( "await " ) )
						process.StandardInput.WriteLine( line );
					else
					{
						while( !Printed( output ).Contains( line.Substring( 6 ) ) && DateTime.Now < deadline && !process.HasExited )
							System.Threading.Thread.Sleep( 200 );
						awaited?.Invoke( line.Substring( 6 ) );
					}
				}
				process.StandardInput.Close();
				if( !process.WaitForExit( (int)Math.Max( 0, ( deadline - DateTime.Now ).TotalMilliseconds ) ) )
				{
					process.Kill( true );
					throw new TimeoutException( "host still running after " + timeoutSeconds + " s:\n" + Printed( output ) );
				}
				process.WaitForExit();
				return Printed( output );
			}
			finally
			{
				if( dataFolder == null )
					Directory.Delete( data, true );
			}
		}

		static string Printed( StringBuilder output )
		{
			lock( output ) return output.ToString();
		}

		internal static string RepoRoot()
		{
			var dir = new DirectoryInfo( AppContext.BaseDirectory );
			while( !File.Exists( Path.Combine( dir.FullName, "Brinolor.sln" ) ) )
				dir = dir.Parent;
			return dir.FullName;
		}
	}
}
