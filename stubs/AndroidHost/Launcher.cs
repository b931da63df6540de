// Stand-in for the Android OS: data folder, UI thread with its looper, the app's manifest classes started in order, commands run on the loop.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.OS;
using Android.Runtime;
using Xamarin.Forms.Platform.Android;

namespace AndroidHost
{
	public sealed class Launcher
	{
		readonly ManualResetEventSlim ended = new ManualResetEventSlim();
		Thread uiThread;

		public Looper Looper { get; private set; }

		public Android.App.Application Application { get; private set; }

		public Activity Activity { get; private set; }

		/// <summary>True once the app finished its activity, killed its process or was stopped.</summary>
		public bool HasEnded => ended.IsSet;

		/// <summary>Sets up the data folder ($BRINOLOR_DATA, else brinolor-data in the temp folder) and makes it current.</summary>
		public static string PrepareDataFolder()
		{
			var data = System.Environment.GetEnvironmentVariable("BRINOLOR_DATA");
			if (string.IsNullOrEmpty(data)) data = Path.Combine(Path.GetTempPath(), "brinolor-data");
			data = Path.GetFullPath(data);
			Directory.CreateDirectory(data);
			System.Environment.SetEnvironmentVariable("BRINOLOR_DATA", data);
			Directory.SetCurrentDirectory(data);
			return data;
		}

		/// <summary>Starts the UI thread and, on it, the app's [Application] and [Activity(MainLauncher = true)] classes.</summary>
		public void Start(Assembly app)
		{
			var types = app.GetTypes();
			var applicationType = types.FirstOrDefault(t => t.GetCustomAttribute<ApplicationAttribute>() != null);
			var activityType = types.FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
				?? throw new InvalidOperationException("no [Activity(MainLauncher = true)] in " + app.GetName().Name);
			Dialog.Showing.Clear();
			var ready = new ManualResetEventSlim();
			uiThread = new Thread(() =>
			{
				Looper.PrepareMainLooper();
				Looper = Looper.MyLooper();
				SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(Looper));
				ready.Set();
				Looper.Loop();
				ended.Set();
			}) { Name = "main", IsBackground = true };
			uiThread.Start();
			ready.Wait();
			Activity.ActivityDestroyed += activity =>
			{
				if (activity == Activity) Looper.Quit();
			};
			Android.OS.Process.Killed += pid => Looper.Quit();
			Looper.Post(() =>
			{
				Application = applicationType == null
					? new Android.App.Application()
					: (Android.App.Application)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
				Application.OnCreate();
				Activity = (Activity)Activator.CreateInstance(activityType);
				Activity.Attach(Application);
				Activity.PerformCreate(null);
				Activity.PerformStart();
				Activity.PerformResume();
			});
		}

		/// <summary>Runs one input line: `wait <seconds>` lets the loop run, `quit` returns false, others are screen commands.</summary>
		public bool Run(string line)
		{
			line = line.Trim();
			if (line == "quit") return false;
			if (line == "wait" || line.StartsWith("wait ", StringComparison.Ordinal))
			{
				var arg = line.Substring(4).Trim();
				if (double.TryParse(arg.Length == 0 ? "1" : arg, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
					Wait(TimeSpan.FromSeconds(seconds));
				else
					Console.Out.WriteLine("not a number of seconds: " + arg);
				return true;
			}
			Execute(line);
			return true;
		}

		/// <summary>Runs one screen command on the UI loop, then lets the loop settle.</summary>
		public void Execute(string command)
		{
			Invoke(() => TextScreen.Execute(command));
			WaitIdle(TimeSpan.FromSeconds(5));
		}

		/// <summary>Runs the action on the UI loop and waits for it.</summary>
		public void Invoke(Action action)
		{
			if (HasEnded) return;
			using (var done = new ManualResetEventSlim())
			{
				Exception error = null;
				Looper.Post(() =>
				{
					try { action(); }
					catch (Exception ex) { error = ex; }
					finally { done.Set(); }
				});
				while (!done.Wait(50))
					if (HasEnded) return;
				if (error != null) throw new TargetInvocationException(error);
			}
		}

		/// <summary>Waits until nothing is due on the loop for a moment (or the time is up).</summary>
		public void WaitIdle(TimeSpan max)
		{
			var quiet = 0;
			var until = DateTime.UtcNow + max;
			while (quiet < 3 && DateTime.UtcNow < until && !HasEnded)
			{
				Thread.Sleep(20);
				quiet = Looper.HasDueMessages ? 0 : quiet + 1;
			}
		}

		/// <summary>Lets the loop run for the given time, returning early when the app ends.</summary>
		public void Wait(TimeSpan time) => ended.Wait(time);

		public void Stop()
		{
			Looper?.Quit();
			uiThread?.Join(TimeSpan.FromSeconds(5));
			ended.Set();
		}
	}
}
