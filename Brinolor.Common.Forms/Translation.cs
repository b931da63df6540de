using System.Globalization;
using System.Reflection;
using System.Resources;

namespace Brinolor
{
	/*
	 * Texts of the application's resource file, in the culture chosen at start-up.
	 */
	public static class Translation
	{
		private static ResourceManager mResources;
		private static CultureInfo mCulture;

		public static void Init( string resourceBaseName, Assembly assembly, CultureInfo culture )
		{
			mResources = new ResourceManager( resourceBaseName, assembly );
			mCulture = culture;
		}

		/*
		 * The text for the given culture, or the one given to Init when null.
		 * A key with no text comes back as it is.
		 */
		public static string GetString( string id, CultureInfo culture = null )
		{
			if( mResources == null )
				return id;

			return mResources.GetString( id, culture ?? mCulture ) ?? id;
		}
	}
}
