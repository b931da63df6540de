// Stand-in for Xamarin.Forms.Forms of the Android platform: platform services on the UI loop, named sizes, renderer registration.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
	public static class Forms
	{
		static global::Android.OS.Looper initializedLooper;

		public static bool IsInitialized { get; private set; }

		/// <summary>The activity given to Init.</summary>
		public static global::Android.Content.Context Context { get; private set; }

		public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
		{
			Context = activity;
			// A new run of the host in the same process has a new main looper.
			var looper = global::Android.OS.Looper.MainLooper;
			if (looper == initializedLooper) return;
			initializedLooper = looper;
			Device.PlatformServices = new AndroidPlatformServices(looper);
			// Fixed 1080 by 1920 pixels at scale 3 and the Phone idiom, unlike Forms on Android,
			// which reads both from the real display.
			Device.Info = new AndroidDeviceInfo();
			Device.SetIdiom(TargetIdiom.Phone);
			if (!IsInitialized)
			{
				DependencyService.Register<ISystemResourcesProvider, ResourcesProvider>();
				Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
			}
			TextScreen.Attach(looper);
			IsInitialized = true;
		}

		sealed class ResourcesProvider : ISystemResourcesProvider
		{
			public IResourceDictionary GetSystemResources() => new ResourceDictionary();
		}

		sealed class AndroidDeviceInfo : DeviceInfo
		{
			public override Size PixelScreenSize => new Size(1080, 1920);

			public override Size ScaledScreenSize => new Size(360, 640);

			public override double ScalingFactor => 3;
		}

		/// <summary>Runs Forms' main-thread work, timers and animation frames on the UI looper.</summary>
		sealed class AndroidPlatformServices : IPlatformServices
		{
			readonly global::Android.OS.Looper looper;

			public AndroidPlatformServices(global::Android.OS.Looper looper) { this.looper = looper; }

			public bool IsInvokeRequired => !looper.IsCurrentThread;

			/// <summary>
			/// Always Light, where the Android platform follows the system night mode.
			/// </summary>
			public OSAppTheme RequestedTheme => OSAppTheme.Light;

			public string RuntimePlatform => Device.Android;

			public void BeginInvokeOnMainThread(Action action) => looper.Post(action);

			public Ticker CreateTicker() => new LooperTicker(looper);

			Assembly[] assemblies;

			/// <summary>The app's assemblies as an apk holds them: the loaded ones and all they reference, loaded now.</summary>
			public Assembly[] GetAssemblies()
			{
				if (assemblies != null) return assemblies;
				var found = new Dictionary<string, Assembly>();
				var pending = new Queue<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
				while (pending.Count > 0)
				{
					var assembly = pending.Dequeue();
					if (assembly.IsDynamic || !found.TryAdd(assembly.FullName, assembly)) continue;
					foreach (var reference in assembly.GetReferencedAssemblies())
					{
						if (found.ContainsKey(reference.FullName) || IsFramework(reference.Name)) continue;
						try { pending.Enqueue(Assembly.Load(reference)); }
						catch (IOException) { }
					}
				}
				return assemblies = found.Values.ToArray();
			}

			static bool IsFramework(string name) =>
				name.StartsWith("System", StringComparison.Ordinal) || name.StartsWith("Microsoft.", StringComparison.Ordinal)
				|| name == "netstandard" || name == "mscorlib";

			public string GetHash(string input) => GetMD5Hash(input);

			public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

			public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
			{
				switch (size)
				{
					case NamedSize.Micro: return 10;
					case NamedSize.Small: return 14;
					case NamedSize.Medium: return 17;
					case NamedSize.Large: return 22;
					case NamedSize.Body: return 16;
					case NamedSize.Caption: return 12;
					case NamedSize.Header: return 96;
					case NamedSize.Title: return 24;
					case NamedSize.Subtitle: return 16;
					default: return 14;
				}
			}

			public Color GetNamedColor(string name) => Color.Default;

			/// <summary>
			/// Every stream request fails here, where the Android platform downloads the URI; user
			/// storage likewise throws, and opening a URI only prints it instead of starting an
			/// Android intent.
			/// </summary>
			public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
				Task.FromException<Stream>(new NotSupportedException("no network on this device: " + uri));

			public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

			public void OpenUriAction(Uri uri) => Console.Out.WriteLine("[open] " + uri);

			public void StartTimer(TimeSpan interval, Func<bool> callback)
			{
				var ms = (long)interval.TotalMilliseconds;
				void Tick()
				{
					if (callback()) looper.Post(Tick, ms);
				}
				looper.Post(Tick, ms);
			}

			public void QuitApplication() => (Context as global::Android.App.Activity)?.FinishAffinity();

			/// <summary>
			/// One fixed 100 by 20 size for every view, where the real platform measures the native
			/// view.
			/// </summary>
			public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
				new SizeRequest(new Size(100, 20));
		}

		/// <summary>Animation frames every 16 ms on the looper while Forms has animations running.</summary>
		sealed class LooperTicker : Ticker
		{
			readonly global::Android.OS.Looper looper;
			bool enabled;

			public LooperTicker(global::Android.OS.Looper looper) { this.looper = looper; }

			protected override void EnableTimer()
			{
				if (enabled) return;
				enabled = true;
				looper.Post(Frame, 16);
			}

			protected override void DisableTimer() => enabled = false;

			void Frame()
			{
				if (!enabled) return;
				SendSignals(-1);
				if (enabled) looper.Post(Frame, 16);
			}
		}
	}
}
