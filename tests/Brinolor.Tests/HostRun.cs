using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Brinolor.Tests
{
	/// <summary>
	/// Starts the Android stand-in host (AndroidHost.dll, built beside this test run) as a child
	/// process in a fresh data folder, feeds it a command script and returns what it printed.
	/// </summary>
	public static class HostRun
	{
		public static string Run( string script, IDictionary<string, string> env = null, int timeoutSeconds = 120 )
		{
			var root = RepoRoot();
			var configuration = new DirectoryInfo( Path.TrimEndingDirectorySeparator( AppContext.BaseDirectory ) ).Parent.Name;
			var host = Path.Combine( root, "stubs", "AndroidHost", "bin", configuration, "net10.0", "AndroidHost.dll" );
			var data = Path.Combine( Path.GetTempPath(), "brinolor-" + Guid.NewGuid().ToString( "N" ) );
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
			if( env != null )
				foreach( var pair in env )
					info.Environment[pair.Key] = pair.Value;

			try
			{
				using var process = Process.Start( info );
				var output = process.StandardOutput.ReadToEndAsync();
				var errors = process.StandardError.ReadToEndAsync();
				process.StandardInput.Write( script );
				process.StandardInput.Close();
				if( !process.WaitForExit( timeoutSeconds * 1000 ) )
				{
					process.Kill( true );
					throw new TimeoutException( "host still running after " + timeoutSeconds + " s:\n" + output.Result );
				}
				return output.Result;
			}
			finally
			{
				Directory.Delete( data, true );
			}
		}

		private static string RepoRoot()
		{
			var dir = new DirectoryInfo( AppContext.BaseDirectory );
			while( !File.Exists( Path.Combine( dir.FullName, "Brinolor.sln" ) ) )
				dir = dir.Parent;
			return dir.FullName;
		}
	}
}
