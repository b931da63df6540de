// Stand-in for the Android OS: `dotnet AndroidHost.dll` starts the app and runs screen commands read from standard input.
using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Threading;

namespace AndroidHost
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			Launcher.PrepareDataFolder();
			var launcher = new Launcher();
			launcher.Start(Assembly.Load("Brinolor.Scanner.Droid"));
			var lines = new BlockingCollection<string>();
			new Thread(() =>
			{
				string line;
				while ((line = Console.In.ReadLine()) != null) lines.Add(line);
				lines.CompleteAdding();
			}) { IsBackground = true }.Start();

			while (!launcher.HasEnded)
			{
				if (!lines.TryTake(out var line, 100))
				{
					if (!lines.IsAddingCompleted) continue;
					// End of input: let pending work settle, then end.
					launcher.WaitIdle(TimeSpan.FromSeconds(5));
					break;
				}
				if (!launcher.Run(line)) break;
			}
			launcher.Stop();
			Console.Out.Flush();
			Environment.Exit(0);
			return 0;
		}
	}
}
