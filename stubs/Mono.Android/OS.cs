// Stand-in for Android.OS of Mono.Android: the main thread's message loop (Looper), Bundle, Build, Process, Environment.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
	/// <summary>One thread's message queue; the host runs the app's UI thread on the main looper.</summary>
	public sealed class Looper
	{
		[ThreadStatic] static Looper current;
		readonly object gate = new object();
		readonly SortedDictionary<(long Due, long Seq), Action> queue = new SortedDictionary<(long, long), Action>();
		readonly Stopwatch clock = Stopwatch.StartNew();
		long seq;
		bool quit;

		Looper() { Thread = Thread.CurrentThread; }

		public static Looper MainLooper { get; private set; }

		public Thread Thread { get; }

		public bool IsCurrentThread => Thread.CurrentThread == Thread;

		/// <summary>Raised on the loop thread each time the queue runs out of due messages.</summary>
		public event Action Idle;

		public static Looper MyLooper() => current;

		public static void Prepare()
		{
			if (current == null) current = new Looper();
		}

		public static void PrepareMainLooper()
		{
			Prepare();
			MainLooper = current;
		}

		public static void Loop() => current.Run();

		public void Post(Action action, long delayMillis = 0)
		{
			lock (gate)
			{
				queue.Add((clock.ElapsedMilliseconds + Math.Max(0, delayMillis), seq++), action);
				Monitor.PulseAll(gate);
			}
		}

		/// <summary>True when nothing is due now (timers may still be waiting).</summary>
		public bool HasDueMessages
		{
			get
			{
				lock (gate)
				{
					foreach (var key in queue.Keys) return key.Due <= clock.ElapsedMilliseconds;
					return false;
				}
			}
		}

		public void Quit()
		{
			lock (gate)
			{
				quit = true;
				Monitor.PulseAll(gate);
			}
		}

		void Run()
		{
			var wasBusy = true;
			while (true)
			{
				Action next = null;
				lock (gate)
				{
					if (quit) return;
					if (queue.Count > 0)
					{
						var first = default((long Due, long Seq));
						foreach (var key in queue.Keys) { first = key; break; }
						var wait = first.Due - clock.ElapsedMilliseconds;
						if (wait <= 0)
						{
							next = queue[first];
							queue.Remove(first);
						}
						else if (!wasBusy)
							Monitor.Wait(gate, (int)Math.Min(wait, int.MaxValue));
					}
					else if (!wasBusy)
						Monitor.Wait(gate);
				}
				if (next != null)
				{
					wasBusy = true;
					try
					{
						next();
					}
					catch (System.Exception ex)
					{
						Console.Error.WriteLine("[exception] " + ex);
					}
				}
				else if (wasBusy)
				{
					wasBusy = false;
					Idle?.Invoke();
				}
			}
		}
	}

	public class Bundle : Java.Lang.Object
	{
	}

	public enum BuildVersionCodes
	{
		IceCreamSandwich = 14,
		Lollipop = 21,
		M = 23,
	}

	public static class Build
	{
		public static class VERSION
		{
			public static BuildVersionCodes SdkInt => BuildVersionCodes.M;
		}
	}

	public static class Process
	{
		/// <summary>The host ends the run here; without a handler the process exits.</summary>
		public static event Action<int> Killed;

		public static int MyPid() => System.Environment.ProcessId;

		public static void KillProcess(int pid)
		{
			Console.Out.Flush();
			if (Killed != null) Killed(pid);
			else System.Environment.Exit(0);
		}
	}

	public static class Environment
	{
		/// <summary>"external" in the data folder ($BRINOLOR_DATA, else the current folder).</summary>
		public static Java.IO.File ExternalStorageDirectory
		{
			get
			{
				var data = System.Environment.GetEnvironmentVariable("BRINOLOR_DATA");
				var path = System.IO.Path.Combine(string.IsNullOrEmpty(data) ? System.IO.Directory.GetCurrentDirectory() : data, "external");
				System.IO.Directory.CreateDirectory(path);
				return new Java.IO.File(path);
			}
		}
	}
}
