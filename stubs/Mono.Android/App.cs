// Stand-in for Android.App of Mono.Android: Application, Activity (lifecycle, permissions), the manifest attributes, dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ApplicationAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ActivityAttribute : Attribute
	{
		public string Label { get; set; }
		public string Icon { get; set; }
		public string Theme { get; set; }
		public bool MainLauncher { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
	}

	public class Application : ContextWrapper
	{
		readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

		public Application() { }

		public Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public virtual void OnCreate() { }

		public virtual void OnTerminate() { }

		public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Add(callback);

		public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) => callbacks.Remove(callback);

		internal void Dispatch(Action<IActivityLifecycleCallbacks> call)
		{
			foreach (var callback in callbacks.ToArray()) call(callback);
		}

		public interface IActivityLifecycleCallbacks : IJavaObject
		{
			void OnActivityCreated(Activity activity, Bundle savedInstanceState);
			void OnActivityDestroyed(Activity activity);
			void OnActivityPaused(Activity activity);
			void OnActivityResumed(Activity activity);
			void OnActivitySaveInstanceState(Activity activity, Bundle outState);
			void OnActivityStarted(Activity activity);
			void OnActivityStopped(Activity activity);
		}
	}

	public class Activity : ContextWrapper
	{
		bool resumed, started, destroyed;

		public Activity() { }

		public Activity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		/// <summary>Raised (on the UI loop) once an activity has gone through OnDestroy.</summary>
		public static event Action<Activity> ActivityDestroyed;

		public Application Application { get; private set; }

		/// <summary>
		/// Before Attach this stub answers with the activity itself; on Android an activity's
		/// ApplicationContext is the application's context.
		/// </summary>
		public override Context ApplicationContext => (Context)Application ?? this;

		public bool IsFinishing { get; private set; }

		Android.Views.ViewGroup content;

		/// <summary>Only the window's content frame (Android.Resource.Id.Content) exists; it holds the activity's one root view.</summary>
		public Android.Views.View FindViewById(int id)
		{
			if (id != Android.Resource.Id.Content) return null;
			if (content == null)
			{
				content = new Android.Views.ViewGroup(this);
				content.AddView(new Android.Views.View(this));
			}
			return content;
		}

		/// <summary>The host attaches the activity to its application before OnCreate.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Attach(Application application) => Application = application;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void PerformStart()
		{
			started = true;
			OnStart();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void PerformResume()
		{
			resumed = true;
			OnResume();
		}

		protected virtual void OnCreate(Bundle savedInstanceState) => Application?.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));

		protected virtual void OnStart() => Application?.Dispatch(c => c.OnActivityStarted(this));

		protected virtual void OnResume() => Application?.Dispatch(c => c.OnActivityResumed(this));

		protected virtual void OnPause() => Application?.Dispatch(c => c.OnActivityPaused(this));

		protected virtual void OnStop() => Application?.Dispatch(c => c.OnActivityStopped(this));

		protected virtual void OnDestroy() => Application?.Dispatch(c => c.OnActivityDestroyed(this));

		public virtual void OnConfigurationChanged(Configuration newConfig) { }

		/// <summary>Answered later on the main loop: Granted, or Denied for all when BRINOLOR_DENY_PERMISSIONS=1.</summary>
		public void RequestPermissions(string[] permissions, int requestCode)
		{
			var results = new Permission[permissions.Length];
			for (var i = 0; i < results.Length; i++) results[i] = CheckSelfPermission(permissions[i]);
			Looper.MainLooper.Post(() => OnRequestPermissionsResult(requestCode, permissions, results));
		}

		public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults) { }

		/// <summary>The hardware back button: finishes the activity.</summary>
		public virtual void OnBackPressed() => Finish();

		/// <summary>
		/// Finishes only this activity; Android's FinishAffinity also finishes the activities below
		/// it in the task that share its affinity.
		/// </summary>
		public void FinishAffinity() => Finish();

		/// <summary>Pauses, stops and destroys the activity on the main loop.</summary>
		public virtual void Finish()
		{
			if (IsFinishing) return;
			IsFinishing = true;
			Looper.MainLooper.Post(() =>
			{
				if (resumed) { resumed = false; OnPause(); }
				if (started) { started = false; OnStop(); }
				if (destroyed) return;
				destroyed = true;
				OnDestroy();
				ActivityDestroyed?.Invoke(this);
			});
		}
	}

	/// <summary>Posts to a looper: the UI thread's SynchronizationContext.</summary>
	public sealed class LooperSynchronizationContext : SynchronizationContext
	{
		readonly Looper looper;

		public LooperSynchronizationContext(Looper looper) { this.looper = looper; }

		public override void Post(SendOrPostCallback d, object state) => looper.Post(() => d(state));

		public override void Send(SendOrPostCallback d, object state)
		{
			if (looper.IsCurrentThread)
			{
				d(state);
				return;
			}
			using (var done = new ManualResetEventSlim())
			{
				System.Exception error = null;
				looper.Post(() =>
				{
					try { d(state); }
					catch (System.Exception ex) { error = ex; }
					finally { done.Set(); }
				});
				done.Wait();
				if (error != null) throw error;
			}
		}

		public override SynchronizationContext CreateCopy() => this;
	}

	/// <summary>A dialog window; shown ones are listed in <see cref="Showing"/> for the text screen.</summary>
	public class Dialog : Java.Lang.Object
	{
		/// <summary>The dialogs shown and not dismissed, oldest first (UI thread only).</summary>
		public static readonly List<Dialog> Showing = new List<Dialog>();

		public Dialog(Context context) { Context = context; }

		public Context Context { get; }

		public string Title { get; protected set; }

		/// <summary>Lines the text screen prints for this dialog.</summary>
		public virtual IEnumerable<string> Describe()
		{
			yield return "[dialog] " + Title;
		}

		/// <summary>Presses the button with this text; false when there is none.</summary>
		public virtual bool Click(string buttonText) => false;

		public virtual void Show()
		{
			if (!Showing.Contains(this)) Showing.Add(this);
		}

		public virtual void Dismiss() => Showing.Remove(this);
	}

	public class AlertDialog : Dialog
	{
		readonly List<(string Text, EventHandler<DialogClickEventArgs> Handler)> buttons =
			new List<(string, EventHandler<DialogClickEventArgs>)>();

		protected AlertDialog(Context context) : base(context) { }

		public string Message { get; private set; }

		public override IEnumerable<string> Describe()
		{
			yield return "[dialog] " + Title;
			if (!string.IsNullOrEmpty(Message)) yield return "  " + Message;
			yield return "  buttons: " + string.Join(" | ", buttons.Select(b => b.Text));
		}

		public override bool Click(string buttonText)
		{
			foreach (var b in buttons)
			{
				if (b.Text != buttonText) continue;
				Dismiss();
				b.Handler?.Invoke(this, new DialogClickEventArgs());
				return true;
			}
			return false;
		}

		public class Builder : Java.Lang.Object
		{
			readonly AlertDialog dialog;

			public Builder(Context context) { dialog = new AlertDialog(context); }

			public Builder SetTitle(string title)
			{
				dialog.Title = title;
				return this;
			}

			public Builder SetMessage(string message)
			{
				dialog.Message = message;
				return this;
			}

			public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => AddButton(text, handler);


			Builder AddButton(string text, EventHandler<DialogClickEventArgs> handler)
			{
				dialog.buttons.Add((text, handler));
				return this;
			}

			/// <summary>
			/// Each call returns the same dialog, which later Set calls on this builder keep
			/// changing; Android's Builder creates a new AlertDialog on each Create.
			/// </summary>
			public AlertDialog Create() => dialog;
		}
	}
}
