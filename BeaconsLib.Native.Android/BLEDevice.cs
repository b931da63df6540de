/*
 * Wraps a Java BLEDevice object so managed code can read and set its Bluetooth device, GATT
 * connection, two GATT services and an ignored-services list through JNI. Each member looks up a
 * JNI field or method ID on first use, caches it, then calls into Java through the instance's
 * Handle. Each overridable accessor is paired with a static n_ method that Java calls back into
 * and a handler getter that lazily builds the delegate for that callback. The public constructor
 * and each method-backed property compare the runtime type with BLEDevice to choose between a
 * normal virtual JNI call and a nonvirtual one.
 */
using System;
using Android.Runtime;

namespace Brinolor.Com.Beaconslib {
	[global::Android.Runtime.Register ("brinolor/com/beaconslib/BLEDevice", DoNotGenerateAcw=true)]
	public class BLEDevice : global::Java.Lang.Object {
		/// <summary>
		/// Holds the JNI field ID for the Java IgnoredServices field. It stays zero until the first
		/// get or set looks it up, and both accessors share it.
		/// </summary>
		static IntPtr IgnoredServices_jfieldId;

		internal static new IntPtr java_class_handle;
		/// <summary>
		/// Resolves the Java class on first access and stores it in java_class_handle through the
		/// ref argument, so later reads reuse that handle. Every method and field ID lookup below
		/// goes through it.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("brinolor/com/beaconslib/BLEDevice", ref java_class_handle);
			}
		}

		/// <summary>
		/// Reads and writes the Java field directly rather than through a method, so no subclass
		/// override or callback is involved. The field's JNI type is java.util.ArrayList.
		/// </summary>
		[Register ("IgnoredServices")]
		public global::System.Collections.IList IgnoredServices {
			get {
				if (IgnoredServices_jfieldId == IntPtr.Zero)
					IgnoredServices_jfieldId = JNIEnv.GetFieldID (class_ref, "IgnoredServices", "Ljava/util/ArrayList;");
				try {
					// TransferLocalRef hands the local reference returned by GetObjectField to the
					// JavaList wrapper, which becomes responsible for releasing it.
					return global::Android.Runtime.JavaList.FromJniHandle (JNIEnv.GetObjectField (Handle, IgnoredServices_jfieldId),  JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
			set {
				if (IgnoredServices_jfieldId == IntPtr.Zero)
					IgnoredServices_jfieldId = JNIEnv.GetFieldID (class_ref, "IgnoredServices", "Ljava/util/ArrayList;");
				// Converts the managed list into a new Java local reference. Once SetField has
				// stored the object in the field, this temporary reference is no longer needed, so
				// the finally block deletes it even if SetField throws.
				IntPtr native_value = global::Android.Runtime.JavaList.ToLocalJniHandle (value);
				try {
					JNIEnv.SetField (Handle, IgnoredServices_jfieldId, native_value);
				} finally {
					JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Used by the properties as the class for nonvirtual calls, so a subclass instance still
		/// reaches the Java BLEDevice implementation.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Compared against GetType() in every method-backed accessor. When they are equal, the
		/// instance is exactly BLEDevice and a plain virtual JNI call is used.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (BLEDevice); }
		}

		/// <summary>
		/// Used when a Java BLEDevice reference already exists and needs a managed wrapper. The
		/// transfer argument says whether this wrapper takes over that reference.
		/// </summary>
		protected BLEDevice (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Method ID of the Java two-argument constructor, cached after the first direct BLEDevice
		/// construction.
		/// </summary>
		static IntPtr id_ctor_Landroid_bluetooth_BluetoothDevice_Landroid_bluetooth_BluetoothGatt_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='brinolor.com.beaconslib']/class[@name='BLEDevice']/constructor[@name='BLEDevice' and count(parameter)=2 and parameter[1][@type='android.bluetooth.BluetoothDevice'] and parameter[2][@type='android.bluetooth.BluetoothGatt']]"
		[Register (".ctor", "(Landroid/bluetooth/BluetoothDevice;Landroid/bluetooth/BluetoothGatt;)V", "")]
		public unsafe BLEDevice (global::Android.Bluetooth.BluetoothDevice p0, global::Android.Bluetooth.BluetoothGatt p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A Handle is already set when the instance is being created from the Java side, so no
			// second Java object is made.
			if (Handle != IntPtr.Zero)
				return;

			// The two arguments go into a stack buffer in declared order, device then GATT,
			// matching the constructor signature string.
			JValue* __args = stackalloc JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			// For a managed class deriving from BLEDevice, the Java object must be of that
			// subclass's own Java type. The instance is therefore created from the type and
			// signature instead of the cached BLEDevice constructor ID, and the method returns
			// early.
			if (GetType () != typeof (BLEDevice)) {
				SetHandle (
						global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "(Landroid/bluetooth/BluetoothDevice;Landroid/bluetooth/BluetoothGatt;)V", __args),
						JniHandleOwnership.TransferLocalRef);
				// The object is allocated and its Handle set before FinishCreateInstance runs the
				// Java constructor on it.
				global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "(Landroid/bluetooth/BluetoothDevice;Landroid/bluetooth/BluetoothGatt;)V", __args);
				return;
			}

			// Only the exact-BLEDevice path uses and caches this ID.
			if (id_ctor_Landroid_bluetooth_BluetoothDevice_Landroid_bluetooth_BluetoothGatt_ == IntPtr.Zero)
				id_ctor_Landroid_bluetooth_BluetoothDevice_Landroid_bluetooth_BluetoothGatt_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/bluetooth/BluetoothDevice;Landroid/bluetooth/BluetoothGatt;)V");
			SetHandle (
					global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_bluetooth_BluetoothDevice_Landroid_bluetooth_BluetoothGatt_, __args),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_bluetooth_BluetoothDevice_Landroid_bluetooth_BluetoothGatt_, __args);
		}

		/// <summary>
		/// Delegate for the Java getDevice callback, created once by GetGetDeviceHandler and then
		/// reused.
		/// </summary>
		static Delegate cb_getDevice;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on the Device getter. The runtime calls it to obtain the
		/// delegate it registers for the Java method.
		/// </summary>
		static Delegate GetGetDeviceHandler ()
		{
			if (cb_getDevice == null)
				cb_getDevice = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetDevice);
			return cb_getDevice;
		}

		/// <summary>
		/// Entry point when Java calls getDevice on an object wired to this callback. It routes the
		/// call to the managed Device property, so a subclass override takes effect.
		/// </summary>
		static IntPtr n_GetDevice (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer is used because the reference to this belongs to the Java caller, so
			// the wrapper must not release it.
			global::Brinolor.Com.Beaconslib.BLEDevice __this = global::Java.Lang.Object.GetObject<global::Brinolor.Com.Beaconslib.BLEDevice> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Returns a new local reference to the device, which the Java caller receives as the
			// method result.
			return JNIEnv.ToLocalJniHandle (__this.Device);
		}
#pragma warning restore 0169

		static IntPtr id_getDevice;
		/// <summary>
		/// Read-only. In this wrapper, the device can only be supplied through the constructor
		/// argument.
		/// </summary>
		public virtual global::Android.Bluetooth.BluetoothDevice Device {
			// Metadata.xml XPath method reference: path="/api/package[@name='brinolor.com.beaconslib']/class[@name='BLEDevice']/method[@name='getDevice' and count(parameter)=0]"
			[Register ("getDevice", "()Landroid/bluetooth/BluetoothDevice;", "GetGetDeviceHandler")]
			get {
				if (id_getDevice == IntPtr.Zero)
					id_getDevice = JNIEnv.GetMethodID (class_ref, "getDevice", "()Landroid/bluetooth/BluetoothDevice;");

				// For an instance of exactly BLEDevice, GetType() equals ThresholdType and the
				// call dispatches virtually. For a subclass, a virtual call could land back in the
				// subclass's override through n_GetDevice, so the call is made nonvirtually
				// against BLEDevice's Java class. The method ID on that branch is looked up on
				// every call, not cached.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothDevice> (JNIEnv.CallObjectMethod (Handle, id_getDevice), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothDevice> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getDevice", "()Landroid/bluetooth/BluetoothDevice;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Same lazy delegate pattern as cb_getDevice, here for getGatt.
		/// </summary>
		static Delegate cb_getGatt;
#pragma warning disable 0169
		static Delegate GetGetGattHandler ()
		{
			if (cb_getGatt == null)
				cb_getGatt = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetGatt);
			return cb_getGatt;
		}

		/// <summary>
		/// Forwards a Java getGatt call to the managed Gatt getter.
		/// </summary>
		static IntPtr n_GetGatt (IntPtr jnienv, IntPtr native__this)
		{
			global::Brinolor.Com.Beaconslib.BLEDevice __this = global::Java.Lang.Object.GetObject<global::Brinolor.Com.Beaconslib.BLEDevice> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Gatt);
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate for the Java setGatt callback, created on first request.
		/// </summary>
		static Delegate cb_setGatt_Landroid_bluetooth_BluetoothGatt_;
#pragma warning disable 0169
		static Delegate GetSetGatt_Landroid_bluetooth_BluetoothGatt_Handler ()
		{
			if (cb_setGatt_Landroid_bluetooth_BluetoothGatt_ == null)
				cb_setGatt_Landroid_bluetooth_BluetoothGatt_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetGatt_Landroid_bluetooth_BluetoothGatt_);
			return cb_setGatt_Landroid_bluetooth_BluetoothGatt_;
		}

		/// <summary>
		/// Forwards a Java setGatt call to the managed setter. The incoming GATT reference is
		/// wrapped without taking ownership because the caller still owns it.
		/// </summary>
		static void n_SetGatt_Landroid_bluetooth_BluetoothGatt_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Brinolor.Com.Beaconslib.BLEDevice __this = global::Java.Lang.Object.GetObject<global::Brinolor.Com.Beaconslib.BLEDevice> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Bluetooth.BluetoothGatt p0 = global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothGatt> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Gatt = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// The getter and setter IDs are cached separately because each is looked up independently
		/// on its own first use.
		/// </summary>
		static IntPtr id_getGatt;
		static IntPtr id_setGatt_Landroid_bluetooth_BluetoothGatt_;
		/// <summary>
		/// Reads and replaces the GATT connection held by the Java object, using the same
		/// exact-type versus subclass dispatch as Device.
		/// </summary>
		public virtual unsafe global::Android.Bluetooth.BluetoothGatt Gatt {
			// Metadata.xml XPath method reference: path="/api/package[@name='brinolor.com.beaconslib']/class[@name='BLEDevice']/method[@name='getGatt' and count(parameter)=0]"
			[Register ("getGatt", "()Landroid/bluetooth/BluetoothGatt;", "GetGetGattHandler")]
			get {
				if (id_getGatt == IntPtr.Zero)
					id_getGatt = JNIEnv.GetMethodID (class_ref, "getGatt", "()Landroid/bluetooth/BluetoothGatt;");

				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothGatt> (JNIEnv.CallObjectMethod (Handle, id_getGatt), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothGatt> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getGatt", "()Landroid/bluetooth/BluetoothGatt;")), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='brinolor.com.beaconslib']/class[@name='BLEDevice']/method[@name='setGatt' and count(parameter)=1 and parameter[1][@type='android.bluetooth.BluetoothGatt']]"
			[Register ("setGatt", "(Landroid/bluetooth/BluetoothGatt;)V", "GetSetGatt_Landroid_bluetooth_BluetoothGatt_Handler")]
			set {
				if (id_setGatt_Landroid_bluetooth_BluetoothGatt_ == IntPtr.Zero)
					id_setGatt_Landroid_bluetooth_BluetoothGatt_ = JNIEnv.GetMethodID (class_ref, "setGatt", "(Landroid/bluetooth/BluetoothGatt;)V");
				// A one-slot argument buffer carrying the new value, matching the single parameter
				// in the setGatt signature.
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);

				// Subclasses use a nonvirtual call so that a managed override which calls the base
				// setter does not loop back through n_SetGatt.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setGatt_Landroid_bluetooth_BluetoothGatt_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setGatt", "(Landroid/bluetooth/BluetoothGatt;)V"), __args);
			}
		}

		/// <summary>
		/// Lazily built callback delegate for getBrinolorService.
		/// </summary>
		static Delegate cb_getBrinolorService;
#pragma warning disable 0169
		static Delegate GetGetBrinolorServiceHandler ()
		{
			if (cb_getBrinolorService == null)
				cb_getBrinolorService = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetBrinolorService);
			return cb_getBrinolorService;
		}

		/// <summary>
		/// Forwards a Java getBrinolorService call to the managed getter.
		/// </summary>
		static IntPtr n_GetBrinolorService (IntPtr jnienv, IntPtr native__this)
		{
			global::Brinolor.Com.Beaconslib.BLEDevice __this = global::Java.Lang.Object.GetObject<global::Brinolor.Com.Beaconslib.BLEDevice> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.BrinolorService);
		}
#pragma warning restore 0169

		static Delegate cb_setBrinolorService_Landroid_bluetooth_BluetoothGattService_;
#pragma warning disable 0169
		static Delegate GetSetBrinolorService_Landroid_bluetooth_BluetoothGattService_Handler ()
		{
			if (cb_setBrinolorService_Landroid_bluetooth_BluetoothGattService_ == null)
				cb_setBrinolorService_Landroid_bluetooth_BluetoothGattService_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetBrinolorService_Landroid_bluetooth_BluetoothGattService_);
			return cb_setBrinolorService_Landroid_bluetooth_BluetoothGattService_;
		}

		/// <summary>
		/// Forwards a Java setBrinolorService call. The service argument is wrapped with
		/// DoNotTransfer because the Java caller keeps ownership.
		/// </summary>
		static void n_SetBrinolorService_Landroid_bluetooth_BluetoothGattService_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Brinolor.Com.Beaconslib.BLEDevice __this = global::Java.Lang.Object.GetObject<global::Brinolor.Com.Beaconslib.BLEDevice> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Bluetooth.BluetoothGattService p0 = global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothGattService> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.BrinolorService = p0;
		}
#pragma warning restore 0169

		/// <summary>
		/// IDs for the BrinolorService accessors, each zero until its first use.
		/// </summary>
		static IntPtr id_getBrinolorService;
		static IntPtr id_setBrinolorService_Landroid_bluetooth_BluetoothGattService_;
		/// <summary>
		/// Wraps the Java getBrinolorService and setBrinolorService pair, following the same
		/// dispatch rules as Gatt.
		/// </summary>
		public virtual unsafe global::Android.Bluetooth.BluetoothGattService BrinolorService {
			// Metadata.xml XPath method reference: path="/api/package[@name='brinolor.com.beaconslib']/class[@name='BLEDevice']/method[@name='getBrinolorService' and count(parameter)=0]"
			[Register ("getBrinolorService", "()Landroid/bluetooth/BluetoothGattService;", "GetGetBrinolorServiceHandler")]
			get {
				if (id_getBrinolorService == IntPtr.Zero)
					id_getBrinolorService = JNIEnv.GetMethodID (class_ref, "getBrinolorService", "()Landroid/bluetooth/BluetoothGattService;");

				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothGattService> (JNIEnv.CallObjectMethod (Handle, id_getBrinolorService), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothGattService> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getBrinolorService", "()Landroid/bluetooth/BluetoothGattService;")), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='brinolor.com.beaconslib']/class[@name='BLEDevice']/method[@name='setBrinolorService' and count(parameter)=1 and parameter[1][@type='android.bluetooth.BluetoothGattService']]"
			[Register ("setBrinolorService", "(Landroid/bluetooth/BluetoothGattService;)V", "GetSetBrinolorService_Landroid_bluetooth_BluetoothGattService_Handler")]
			set {
				// The setter's ID is looked up on its first set, whether or not the getter has
				// run.
				if (id_setBrinolorService_Landroid_bluetooth_BluetoothGattService_ == IntPtr.Zero)
					id_setBrinolorService_Landroid_bluetooth_BluetoothGattService_ = JNIEnv.GetMethodID (class_ref, "setBrinolorService", "(Landroid/bluetooth/BluetoothGattService;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);

				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setBrinolorService_Landroid_bluetooth_BluetoothGattService_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setBrinolorService", "(Landroid/bluetooth/BluetoothGattService;)V"), __args);
			}
		}

		/// <summary>
		/// Callback delegate for getSystemService, created once and reused.
		/// </summary>
		static Delegate cb_getSystemService;
#pragma warning disable 0169
		static Delegate GetGetSystemServiceHandler ()
		{
			if (cb_getSystemService == null)
				cb_getSystemService = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSystemService);
			return cb_getSystemService;
		}

		/// <summary>
		/// Routes a Java getSystemService call to the managed SystemService getter.
		/// </summary>
		static IntPtr n_GetSystemService (IntPtr jnienv, IntPtr native__this)
		{
			global::Brinolor.Com.Beaconslib.BLEDevice __this = global::Java.Lang.Object.GetObject<global::Brinolor.Com.Beaconslib.BLEDevice> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.SystemService);
		}
#pragma warning restore 0169

		static Delegate cb_setSystemService_Landroid_bluetooth_BluetoothGattService_;
#pragma warning disable 0169
		static Delegate GetSetSystemService_Landroid_bluetooth_BluetoothGattService_Handler ()
		{
			if (cb_setSystemService_Landroid_bluetooth_BluetoothGattService_ == null)
				cb_setSystemService_Landroid_bluetooth_BluetoothGattService_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetSystemService_Landroid_bluetooth_BluetoothGattService_);
			return cb_setSystemService_Landroid_bluetooth_BluetoothGattService_;
		}

		/// <summary>
		/// Routes a Java setSystemService call to the managed setter, wrapping the argument without
		/// taking ownership.
		/// </summary>
		static void n_SetSystemService_Landroid_bluetooth_BluetoothGattService_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Brinolor.Com.Beaconslib.BLEDevice __this = global::Java.Lang.Object.GetObject<global::Brinolor.Com.Beaconslib.BLEDevice> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Bluetooth.BluetoothGattService p0 = global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothGattService> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SystemService = p0;
		}
#pragma warning restore 0169

		static IntPtr id_getSystemService;
		static IntPtr id_setSystemService_Landroid_bluetooth_BluetoothGattService_;
		/// <summary>
		/// Same shape as BrinolorService: a BluetoothGattService read and written through the Java
		/// getter and setter pair.
		/// </summary>
		public virtual unsafe global::Android.Bluetooth.BluetoothGattService SystemService {
			// Metadata.xml XPath method reference: path="/api/package[@name='brinolor.com.beaconslib']/class[@name='BLEDevice']/method[@name='getSystemService' and count(parameter)=0]"
			[Register ("getSystemService", "()Landroid/bluetooth/BluetoothGattService;", "GetGetSystemServiceHandler")]
			get {
				if (id_getSystemService == IntPtr.Zero)
					id_getSystemService = JNIEnv.GetMethodID (class_ref, "getSystemService", "()Landroid/bluetooth/BluetoothGattService;");

				// Uses the same dispatch choice as the other getters: virtual for exact BLEDevice,
				// otherwise nonvirtual against BLEDevice's class.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothGattService> (JNIEnv.CallObjectMethod (Handle, id_getSystemService), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Android.Bluetooth.BluetoothGattService> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getSystemService", "()Landroid/bluetooth/BluetoothGattService;")), JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='brinolor.com.beaconslib']/class[@name='BLEDevice']/method[@name='setSystemService' and count(parameter)=1 and parameter[1][@type='android.bluetooth.BluetoothGattService']]"
			[Register ("setSystemService", "(Landroid/bluetooth/BluetoothGattService;)V", "GetSetSystemService_Landroid_bluetooth_BluetoothGattService_Handler")]
			set {
				if (id_setSystemService_Landroid_bluetooth_BluetoothGattService_ == IntPtr.Zero)
					id_setSystemService_Landroid_bluetooth_BluetoothGattService_ = JNIEnv.GetMethodID (class_ref, "setSystemService", "(Landroid/bluetooth/BluetoothGattService;)V");
				JValue* __args = stackalloc JValue [1];
				__args [0] = new JValue (value);

				// For the exact type, setSystemService is called virtually. Subclasses call the
				// BLEDevice implementation nonvirtually, with a method ID looked up on each call.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod (Handle, id_setSystemService_Landroid_bluetooth_BluetoothGattService_, __args);
				else
					JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "setSystemService", "(Landroid/bluetooth/BluetoothGattService;)V"), __args);
			}
		}
	}
}
