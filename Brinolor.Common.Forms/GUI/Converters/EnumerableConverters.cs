/*
 * These converters read the bound value through the non-generic IEnumerable, so any list or array
 * works. HasNoElementsConverter reuses HasElements, so both treat null and values that are not
 * collections as empty.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace Brinolor.Common.GUI.Converters
{
	/* true when the collection holds at least one element. */
	public class HasElementsConverter : IValueConverter
	{
		internal static bool HasElements( object value )
		{
			var enumerable = value as IEnumerable;
			// Any stops at the first element, so a large sequence is not walked in full; a string
			// counts as a collection of chars, so "ab" gives true.
			return enumerable != null && enumerable.Cast<object>( ).Any( );
		}

		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return HasElements( value );
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			throw new NotImplementedException( );
		}
	}

	/* true when the collection is null or empty. */
	public class HasNoElementsConverter : IValueConverter
	{
		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return !HasElementsConverter.HasElements( value );
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			throw new NotImplementedException( );
		}
	}

	/* The element at the index given as parameter, or null when there is none. */
	public class ElementFromEnumerableConverter : IValueConverter
	{
		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			var enumerable = value as IEnumerable;
			if( enumerable == null )
				return null;

			// Parsing with the invariant culture makes ConverterParameter="1" work in any locale;
			// a null parameter becomes 0 and a non-numeric string throws FormatException.
			int index = System.Convert.ToInt32( parameter, CultureInfo.InvariantCulture );
			// ElementAtOrDefault gives null for a negative index or one past the end; for example,
			// index 3 of a two-item list gives null.
			return enumerable.Cast<object>( ).ElementAtOrDefault( index );
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			throw new NotImplementedException( );
		}
	}
}
