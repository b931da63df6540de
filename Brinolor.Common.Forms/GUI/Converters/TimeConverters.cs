using System;
using System.Globalization;
using Humanizer;
using Xamarin.Forms;

namespace Brinolor.Common.GUI.Converters
{
	/* A time span as words ("1 hour, 30 minutes") in CultureInfo, which the app sets at start-up. */
	public class TimeSpanToElegantConverter : IValueConverter
	{
		public static CultureInfo CultureInfo { get; set; }

		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return ( (TimeSpan) value ).Humanize( 2, CultureInfo );
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			throw new NotImplementedException( );
		}
	}

	/* A date as its distance from now ("5 minutes ago") in CultureInfo, which the app sets at start-up. */
	public class DateTimeHumanizeConverter : IValueConverter
	{
		public static CultureInfo CultureInfo { get; set; }

		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return ( (DateTime) value ).Humanize( null, null, CultureInfo );
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			throw new NotImplementedException( );
		}
	}

	/* UTC date to local time, both ways. */
	public class DateTimeUTCtoLocalConverter : IValueConverter
	{
		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return ( (DateTime) value ).ToLocalTime( );
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return ( (DateTime) value ).ToUniversalTime( );
		}
	}

	/* Time span to milliseconds and back. */
	public class TimeSpanToMillisecondsConverter : IValueConverter
	{
		public object Convert( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return ( (TimeSpan) value ).TotalMilliseconds;
		}

		public object ConvertBack( object value, Type targetType, object parameter, CultureInfo culture )
		{
			return TimeSpan.FromMilliseconds( System.Convert.ToDouble( value, culture ) );
		}
	}
}
