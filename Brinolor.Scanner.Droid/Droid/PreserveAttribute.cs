using System;
using Plugin.SecureStorage;

[assembly: Xamarin.Forms.Dependency(typeof(SecureStorageImplementation))]

namespace Brinolor.Scanner.Droid
{
	/// <summary>
	/// Preserve for linker, won't be marked as unused and removed
	/// </summary>

    [global::Android.Runtime.Preserve(AllMembers = true)]
    public class PreserveAttribute : System.Attribute
    {
        public PreserveAttribute()
		{
				
		}
    }

	/// <summary>
	/// The static constructor never runs in normal use. Naming the type in it keeps the linker from
	/// removing SecureStorageImplementation.
	/// </summary>
	[global::Android.Runtime.Preserve(AllMembers = true)]
	public static class LinkerPreserve
	{
		static LinkerPreserve()
		{
			throw new Exception(typeof(SecureStorageImplementation).FullName);
		}
	}
}
