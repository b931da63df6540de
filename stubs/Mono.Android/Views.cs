// Stand-in for Android.Views, Android.Widget, Android.Graphics, Android.Util and the Android resource ids of Mono.Android.
using System;
using Android.Content;
using Android.Views.InputMethods;

namespace Android
{
	/// <summary>
	/// Gives the view, widget, log and toast types just enough state to build screens with no
	/// device: views keep their context, children and layout values, but no drawing or layout pass
	/// happens.
	/// </summary>
	public static class Manifest
	{
		public static class Permission
		{
			public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
			public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
			public const string Bluetooth = "android.permission.BLUETOOTH";
			public const string BluetoothAdmin = "android.permission.BLUETOOTH_ADMIN";
			public const string WriteExternalStorage = "android.permission.WRITE_EXTERNAL_STORAGE";
		}
	}

	public static class Resource
	{
		public static class Id
		{
			public const int Content = 16908290;
		}

		public static class Color
		{
			public const int Transparent = 17170445;
		}
	}
}

namespace Android.Graphics
{
	public class Rect : Java.Lang.Object
	{
		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }
	}

	public struct Color
	{
		public Color(int argb) { ToArgb = argb; }

		public int ToArgb { get; }

		public static Color Transparent => new Color(0);
	}
}

namespace Android.Graphics.Drawables
{
	public abstract class Drawable : Java.Lang.Object
	{
	}
}

namespace Android.Util
{
	public static class Log
	{
		public static int Debug(string tag, string msg) => Write("D", tag, msg);
		public static int Info(string tag, string msg) => Write("I", tag, msg);
		public static int Warn(string tag, string msg) => Write("W", tag, msg);
		public static int Error(string tag, string msg) => Write("E", tag, msg);

		static int Write(string level, string tag, string msg)
		{
			// Logcat is replaced by a line on standard error, and the result is always 0, while
			// Android's Log returns the number of bytes written.
			Console.Error.WriteLine(level + "/" + tag + ": " + msg);
			return 0;
		}
	}
}

namespace Android.Views
{
	public class View : Java.Lang.Object
	{
		public View(Context context) { Context = context; }

		public Context Context { get; }

		public ViewTreeObserver ViewTreeObserver { get; } = new ViewTreeObserver();

		public ViewGroup.LayoutParams LayoutParameters { get; set; } = new ViewGroup.LayoutParams(-1, -1);

		/// <summary>The window is the stand-in phone's portrait screen.</summary>
		public void GetWindowVisibleDisplayFrame(Android.Graphics.Rect outRect)
		{
			outRect.Left = 0;
			outRect.Top = 0;
			outRect.Right = 1080;
			outRect.Bottom = 1920;
		}

		public void RequestLayout() { }
	}

	/// <summary>No layout passes run here, so GlobalLayout is never raised.</summary>
	public class ViewTreeObserver : Java.Lang.Object
	{
		public event EventHandler GlobalLayout;
	}

	public class ViewGroup : View
	{
		readonly System.Collections.Generic.List<View> children = new System.Collections.Generic.List<View>();

		public ViewGroup(Context context) : base(context) { }

		public void AddView(View child) => children.Add(child);

		public View GetChildAt(int index) => index >= 0 && index < children.Count ? children[index] : null;

		public class LayoutParams : Java.Lang.Object
		{
			public LayoutParams(int width, int height)
			{
				Width = width;
				Height = height;
			}

			public int Width { get; set; }

			public int Height { get; set; }
		}
	}
}

namespace Android.Views.InputMethods
{
	public enum ImeAction
	{
		ImeNull = 0,
		Done = 6,
	}

	[Flags]
	public enum ImeFlags
	{
		NoExtractUi = 268435456,
	}
}

namespace Android.Widget
{
	public class TextView : Android.Views.View
	{
		public TextView(Context context) : base(context) { }

		public string Text { get; set; }

		public ImeAction ImeOptions { get; set; }
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
	}

	public class ListView : Android.Views.ViewGroup
	{
		public ListView(Context context) : base(context) { }

		public Android.Graphics.Color CacheColorHint { get; set; }

		public void SetSelector(int resID) { }
	}

	public enum ToastLength
	{
		Short = 0,
		Long = 1,
	}

	/// <summary>A toast prints "[toast] text" on standard output.</summary>
	public class Toast : Java.Lang.Object
	{
		readonly string text;

		Toast(string text) { this.text = text; }

		public static Toast MakeText(Context context, string text, ToastLength duration) => new Toast(text);

		public void Show()
		{
			Console.Out.WriteLine("[toast] " + text);
			Console.Out.Flush();
		}
	}
}
