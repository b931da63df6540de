/*
 * Value converters for bindings. Every ConvertBack except InvertBoolenConverter's throws
 * NotImplementedException, so the others suit only one-way bindings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace Brinolor.Common.GUI.Converters
{
	/* true → fully opaque, false → half transparent. */
	public class BoolToOpacityConverter : IValueConverter
	{
		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			// Convert.ToBoolean accepts bool, numbers (non-zero is true) and the strings True or
			// False in any case; null gives false, so an unset binding shows at 0.5 opacity, and
			// any other string throws FormatException.
			return System.Convert.ToBoolean( value ) ? 1.0 : 0.5;
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			throw new NotImplementedException( );
		}
	}

	/* !bool, both ways. */
	public class InvertBoolenConverter : IValueConverter
	{
		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			// The same conversion applies, so a null value converts to true in both directions.
			return !System.Convert.ToBoolean( value );
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return !System.Convert.ToBoolean( value );
		}
	}

	public class ToStringSafeConverter : IValueConverter
	{
		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			// ToStringSafe is an extension method, so calling it on a null value does not throw at
			// this line; what null yields depends on ToStringSafe.
			return value.ToStringSafe( );
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			throw new NotImplementedException( );
		}
	}

	/* Bytes as hex text, by Brinolor.BytesToHexConverter. */
	public class BytesToHexConverter : IValueConverter
	{
		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			// The as cast turns anything that is not a byte sequence into null before it is passed
			// on.
			return global::Brinolor.BytesToHexConverter.Convert( value as IEnumerable<byte> );
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			throw new NotImplementedException( );
		}
	}

	public class IsNotNullConverter : IValueConverter
	{
		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			// The result is a boxed bool whatever targetType asks for.
			return value != null;
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			throw new NotImplementedException( );
		}
	}

	public class IsNullConverter : IValueConverter
	{
		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return value == null;
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			throw new NotImplementedException( );
		}
	}
}
