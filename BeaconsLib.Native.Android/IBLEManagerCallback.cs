/*
 * Declares the C# side of a Java callback interface so that managed code can implement it and
 * receive its calls. Each method is bound by its Java name and JNI signature, and the calls are
 * routed through handlers named in the invoker type.
 */
namespace Brinolor.Com.Beaconslib
{
	/// <summary>
	/// Binds this interface to the Java type given by its slash-separated JNI name. The invoker
	/// type named last wraps a Java instance of that interface when one reaches managed code.
	/// </summary>
	[global::Android.Runtime.Register ("brinolor/com/beaconslib/BLEManagerCallback", "", "Brinolor.Com.Beaconslib.IBLEManagerCallbackInvoker")]
	public interface IBLEManagerCallback : global::Android.Runtime.IJavaObject, global::System.IDisposable
	{
		/// <summary>
		/// The JNI signature (Ljava/lang/String;Ljava/lang/String;)V means two Java strings in and
		/// void out. It must match the Java method exactly, or the binding will not pair them.
		/// </summary>
		[global::Android.Runtime.Register ("onCharacteristicChanged", "(Ljava/lang/String;Ljava/lang/String;)V", "GetOnCharacteristicChanged_Ljava_lang_String_Ljava_lang_String_Handler:Brinolor.Com.Beaconslib.IBLEManagerCallbackInvoker, BeaconsLib.Native.Android")]
		void OnCharacteristicChanged (string p0, string p1);

		[global::Android.Runtime.Register ("onCharacteristicRead", "(Ljava/lang/String;Ljava/lang/String;I)V", "GetOnCharacteristicRead_Ljava_lang_String_Ljava_lang_String_IHandler:Brinolor.Com.Beaconslib.IBLEManagerCallbackInvoker, BeaconsLib.Native.Android")]
		void OnCharacteristicRead (string p0, string p1, int p2);

		[global::Android.Runtime.Register ("onCharacteristicWrite", "(Ljava/lang/String;Ljava/lang/String;I)V", "GetOnCharacteristicWrite_Ljava_lang_String_Ljava_lang_String_IHandler:Brinolor.Com.Beaconslib.IBLEManagerCallbackInvoker, BeaconsLib.Native.Android")]
		void OnCharacteristicWrite (string p0, string p1, int p2);

		/// <summary>
		/// (Ljava/lang/String;II)V is one string and then two ints, in the order of p0, p1 and p2.
		/// </summary>
		[global::Android.Runtime.Register ("onConnectionStateChange", "(Ljava/lang/String;II)V", "GetOnConnectionStateChange_Ljava_lang_String_IIHandler:Brinolor.Com.Beaconslib.IBLEManagerCallbackInvoker, BeaconsLib.Native.Android")]
		void OnConnectionStateChange (string p0, int p1, int p2);

		[global::Android.Runtime.Register ("onDescriptorRead", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;I)V", "GetOnDescriptorRead_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_IHandler:Brinolor.Com.Beaconslib.IBLEManagerCallbackInvoker, BeaconsLib.Native.Android")]
		void OnDescriptorRead (string p0, string p1, string p2, int p3);

		[global::Android.Runtime.Register ("onDescriptorWrite", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;I)V", "GetOnDescriptorWrite_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_IHandler:Brinolor.Com.Beaconslib.IBLEManagerCallbackInvoker, BeaconsLib.Native.Android")]
		void OnDescriptorWrite (string p0, string p1, string p2, int p3);

		/// <summary>
		/// [B is a Java byte array, surfaced here as byte[]; the handler name spells it as arrayB.
		/// </summary>
		[global::Android.Runtime.Register ("onDeviceScanned", "(Ljava/lang/String;I[B)V", "GetOnDeviceScanned_Ljava_lang_String_IarrayBHandler:Brinolor.Com.Beaconslib.IBLEManagerCallbackInvoker, BeaconsLib.Native.Android")]
		void OnDeviceScanned (string p0, int p1, byte[] p2);

		[global::Android.Runtime.Register ("onMtuChanged", "(Ljava/lang/String;II)V", "GetOnMtuChanged_Ljava_lang_String_IIHandler:Brinolor.Com.Beaconslib.IBLEManagerCallbackInvoker, BeaconsLib.Native.Android")]
		void OnMtuChanged (string p0, int p1, int p2);

		/// <summary>
		/// Takes one string and one int and returns nothing.
		/// </summary>
		[global::Android.Runtime.Register ("onServicesDiscovered", "(Ljava/lang/String;I)V", "GetOnServicesDiscovered_Ljava_lang_String_IHandler:Brinolor.Com.Beaconslib.IBLEManagerCallbackInvoker, BeaconsLib.Native.Android")]
		void OnServicesDiscovered (string p0, int p1);

	}
}
