// Stand-in for Android.Runtime of Mono.Android: the JNI layer. JNI calls do nothing and return zero handles.
using System;
using System.Collections;

namespace Android.Runtime
{
	/// <summary>
	/// Mirrors Mono.Android's JNI types, but every JNIEnv call does nothing and returns a zero
	/// handle, the value's Handle, or the cached class handle it was given.
	/// </summary>
	public interface IJavaObject : IDisposable
	{
		IntPtr Handle { get; }
	}

	public enum JniHandleOwnership
	{
		DoNotTransfer = 0,
		TransferLocalRef = 1,
		TransferGlobalRef = 2,
	}

	[AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
	public sealed class RegisterAttribute : Attribute
	{
		public RegisterAttribute(string name) { Name = name; }

		public RegisterAttribute(string name, string signature, string connector)
		{
			Name = name;
			Signature = signature;
			Connector = connector;
		}

		public string Name { get; }
		public string Signature { get; }
		public string Connector { get; }
		public bool DoNotGenerateAcw { get; set; }
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute
	{
		public bool AllMembers { get; set; }
		public bool Conditional { get; set; }
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
	public sealed class GeneratedEnumAttribute : Attribute
	{
	}

	public struct JValue
	{
		IntPtr value;

		public JValue(IJavaObject value) { this.value = value == null ? IntPtr.Zero : value.Handle; }
		public JValue(IntPtr value) { this.value = value; }
		public JValue(int value) { this.value = (IntPtr)value; }
		public JValue(bool value) { this.value = value ? (IntPtr)1 : IntPtr.Zero; }
	}

	public static class JNINativeWrapper
	{
		/// <summary>
		/// Returns the delegate itself, without the wrapper that Mono.Android adds.
		/// </summary>
		public static Delegate CreateDelegate(Delegate dlg) => dlg;
	}

	public class JavaList : ArrayList
	{
		/// <summary>
		/// A non-zero handle gives a new empty list, not the Java list's items.
		/// </summary>
		public static JavaList FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => handle == IntPtr.Zero ? null : new JavaList();

		public static IntPtr ToLocalJniHandle(IList items) => IntPtr.Zero;
	}

	public static unsafe class JNIEnv
	{
		public static IntPtr FindClass(string classname, ref IntPtr cachedJniClassHandle) => cachedJniClassHandle;
		public static IntPtr GetFieldID(IntPtr jclass, string name, string sig) => IntPtr.Zero;
		public static IntPtr GetObjectField(IntPtr jobject, IntPtr jfieldID) => IntPtr.Zero;
		public static void SetField(IntPtr jobject, IntPtr jfieldID, IntPtr val) { }
		public static void DeleteLocalRef(IntPtr jobject) { }
		public static IntPtr GetMethodID(IntPtr kls, string name, string signature) => IntPtr.Zero;
		public static IntPtr StartCreateInstance(Type type, string jniCtorSignature, JValue* constructorParameters) => IntPtr.Zero;
		public static IntPtr StartCreateInstance(IntPtr jclass, IntPtr constructorId, JValue* constructorParameters) => IntPtr.Zero;
		public static void FinishCreateInstance(IntPtr instance, string jniCtorSignature, JValue* constructorParameters) { }
		public static void FinishCreateInstance(IntPtr instance, IntPtr jclass, IntPtr constructorId, JValue* constructorParameters) { }
		public static IntPtr CallObjectMethod(IntPtr jobject, IntPtr jmethod) => IntPtr.Zero;
		public static IntPtr CallNonvirtualObjectMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod) => IntPtr.Zero;
		public static void CallVoidMethod(IntPtr jobject, IntPtr jmethod, JValue* parms) { }
		public static void CallNonvirtualVoidMethod(IntPtr jobject, IntPtr jclass, IntPtr jmethod, JValue* parms) { }
		public static IntPtr ToLocalJniHandle(IJavaObject value) => value == null ? IntPtr.Zero : value.Handle;
	}
}
