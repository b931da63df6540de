// Stand-in for Android.Content (+ .PM, .Res) and Android.Net of Mono.Android: contexts, permissions, configuration, Uri.
using System;
using Android.Content.PM;
using Android.Runtime;

namespace Android.Content
{
	public abstract class Context : Java.Lang.Object
	{
		protected Context() { }

		protected Context(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

		public virtual Context ApplicationContext => this;

		/// <summary>Every permission is granted unless BRINOLOR_DENY_PERMISSIONS=1.</summary>
		public virtual Permission CheckSelfPermission(string permission) =>
			System.Environment.GetEnvironmentVariable("BRINOLOR_DENY_PERMISSIONS") == "1" ? Permission.Denied : Permission.Granted;
	}

	public class ContextWrapper : Context
	{
		public ContextWrapper() { }

		public ContextWrapper(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class DialogClickEventArgs : EventArgs
	{
	}
}

namespace Android.Content.PM
{
	public enum Permission
	{
		Denied = -1,
		Granted = 0,
	}

	[Flags]
	public enum ConfigChanges
	{
		Orientation = 128,
		ScreenSize = 1024,
	}

	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1,
	}
}

namespace Android.Content.Res
{
	public enum Orientation
	{
		Undefined = 0,
		Portrait = 1,
		Landscape = 2,
	}

	public class Configuration : Java.Lang.Object
	{
		/// <summary>
		/// A new Configuration starts as Portrait in this stub; on Android a new one starts with an
		/// undefined orientation.
		/// </summary>
		public Orientation Orientation { get; set; } = Orientation.Portrait;
	}
}

namespace Android.Net
{
	public abstract class Uri : Java.Lang.Object
	{
		public static Uri Parse(string uriString) => new StringUri(uriString);

		sealed class StringUri : Uri
		{
			readonly string text;

			public StringUri(string text) { this.text = text; }

			public override string ToString() => text;
		}
	}
}
