// Stand-in for the Java.Lang / Java.IO bindings of Mono.Android: no Java runs here, handles stay zero.
using System;
using Android.Runtime;

namespace Java.Lang
{
	public class Object : IJavaObject
	{
		public Object() { }

		public Object(IntPtr handle, JniHandleOwnership transfer)
		{
			Handle = handle;
		}

		public IntPtr Handle { get; private set; }

		protected virtual IntPtr ThresholdClass => IntPtr.Zero;

		protected virtual Type ThresholdType => GetType();

		public Class Class => new Class(GetType().FullName);

		protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
		{
			Handle = value;
		}

		// No Java object stands behind a handle here, so there is nothing to wrap.
		public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			return null;
		}

		public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
		{
			return null;
		}

		public static implicit operator Object(bool value) => new Boolean(value);

		public virtual void Dispose() { }
	}

	public class Boolean : Object
	{
		public Boolean(bool value) { Value = value; }

		public bool Value { get; }

		public static Class Type { get; } = new Class("boolean");
	}

	public class Class : Object
	{
		public Class(string name) { Name = name; }

		public string Name { get; }

		/// <summary>
		/// Always java.lang.Object here, even for Object itself, whose superclass in Java is null.
		/// </summary>
		public Class Superclass => new Class("java.lang.Object");

		/// <summary>
		/// Throws for every name, even one the class declares, which Java would return;
		/// GetDeclaredMethod below does the same for methods.
		/// </summary>
		public Reflect.Field GetDeclaredField(string name) => throw new NoSuchFieldException(name);

		public Reflect.Method GetDeclaredMethod(string name, params Class[] parameterTypes) => throw new NoSuchMethodException(name);
	}

	public class Throwable : System.Exception
	{
		public Throwable() { }

		public Throwable(string message) : base(message) { }

		public void PrintStackTrace() => Console.Error.WriteLine(this);
	}

	public class Exception : Throwable
	{
		public Exception() { }

		public Exception(string message) : base(message) { }
	}

	public class RuntimeException : Exception
	{
		public RuntimeException(string message) : base(message) { }
	}

	public class ReflectiveOperationException : Exception
	{
		public ReflectiveOperationException(string message) : base(message) { }
	}

	public class IllegalArgumentException : RuntimeException
	{
		public IllegalArgumentException(string message) : base(message) { }
	}

	public class IllegalAccessException : ReflectiveOperationException
	{
		public IllegalAccessException(string message) : base(message) { }
	}

	public class NoSuchFieldException : ReflectiveOperationException
	{
		public NoSuchFieldException(string message) : base(message) { }
	}

	public class NoSuchMethodException : ReflectiveOperationException
	{
		public NoSuchMethodException(string message) : base(message) { }
	}
}

namespace Java.Lang.Reflect
{
	public class InvocationTargetException : ReflectiveOperationException
	{
		public InvocationTargetException(string message) : base(message) { }
	}

	public class Field : Java.Lang.Object
	{
		public bool Accessible { get; set; }

		/// <summary>
		/// Reads nothing and gives null; Java returns the field's value.
		/// </summary>
		public Java.Lang.Object Get(Java.Lang.Object obj) => null;
	}

	public class Method : Java.Lang.Object
	{
		public bool Accessible { get; set; }

		/// <summary>
		/// Runs no method and gives null.
		/// </summary>
		public Java.Lang.Object Invoke(Java.Lang.Object obj, params Java.Lang.Object[] args) => null;
	}
}

namespace Java.IO
{
	public class File : Java.Lang.Object
	{
		public File(string path) { AbsolutePath = System.IO.Path.GetFullPath(path); }

		public string AbsolutePath { get; }
	}
}
