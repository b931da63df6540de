// Stand-in for the Bluetooth and Android Support (V4/V7) types of Mono.Android that the project names.
using System;
using Android.Content;
using Android.Content.PM;
using Android.Runtime;

namespace Android.Bluetooth
{
	/// <summary>
	/// Declares the Bluetooth, compat and AppCompat types as thin shells over the framework types;
	/// the base SupportActionBar returns null.
	/// </summary>
	public class BluetoothDevice : Java.Lang.Object
	{
		protected BluetoothDevice(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class BluetoothGatt : Java.Lang.Object
	{
		protected BluetoothGatt(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	public class BluetoothGattService : Java.Lang.Object
	{
		protected BluetoothGattService(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}
}

namespace Android.Support.V4.Content
{
	public static class ContextCompat
	{
		public static Permission CheckSelfPermission(Context context, string permission) => context.CheckSelfPermission(permission);
	}
}

namespace Android.Support.V7.App
{
	public class AppCompatActivity : Android.App.Activity
	{
	}

	public abstract class ActionBar : Java.Lang.Object
	{
	}

	public class ActionBarActivity : AppCompatActivity
	{
		public virtual ActionBar SupportActionBar => null;
	}
}

namespace Android.Support.V7.Widget
{
	public class AppCompatEditText : Android.Widget.EditText
	{
		public AppCompatEditText(Context context) : base(context) { }
	}
}
