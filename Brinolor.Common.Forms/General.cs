/*
 * Small standalone helpers for counting bits, reshaping a time value and printing bytes as hex,
 * plus a one-shot delayed callback. BitCount, GetSimple and Convert are pure static functions.
 * Timer shares its cancellation source and stopwatch between Start, Stop and the continuation that
 * runs after the delay.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using System.Linq;

namespace Brinolor
{
	public static class BytesHelper
	{
		/* Count bits in a byte. Thanks to http://cboard.cprogramming.com/c-programming/110102-count-number-bits.html */
		public static int BitCount( this byte value )
		{
			// Counts bits in 2-bit pairs, then in nibbles, then adds the two nibbles; for 0xFF the
			// steps give 0xAA, 0x44 and then 8.
			value = (byte) ( value - ( ( value >> 1 ) & 0x55 ) );
			value = (byte) ( ( value & 0x33 ) + ( ( value >> 2 ) & 0x33 ) );
			return ( ( value + ( value >> 4 ) ) & 0x0F );
		}
	}

	public static class TimeFormatter
	{
		/// <summary>
		/// Keeps the whole part, scales the fraction, truncates it to an int and adds it back as
		/// hundredths; 2.5 with scale 60 gives 30 and returns 2.30.
		/// </summary>
		public static float GetSimple( double t_Period, float t_f_Scale )
		{
			double day_fraction = t_Period % 1f;
			int fraction = (int) ( t_f_Scale * day_fraction );

			return (float) ( t_Period - day_fraction + fraction / 100f );
		}
	}

	public static class BytesToHexConverter
	{
		private static readonly char[ ] HEX_ARRAY = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
		private static readonly char BUNDLE_SEP = ' ';
		public static string Convert( IEnumerable<byte> t_Bytes )
		{
			if( t_Bytes == null )
				return "(null)";

			int i_Stride = 1;

			byte[ ] actual_bytes = t_Bytes.ToArray( );
			// With a stride of 1, each byte takes three chars: two hex digits and a separator. So
			// {0x1F, 0xA0} becomes "1F A0 ", including the trailing space.
			char[ ] chars = new char[ actual_bytes.Length * 2 + actual_bytes.Length / i_Stride ];

			for( int j = 0, l = 1; j < actual_bytes.Length; ++j, ++l )
			{
				int v = actual_bytes[ j ] & 0xFF;

				int index = j * 2 + j / i_Stride;

				chars[ index ] = HEX_ARRAY[ v >> 4 ];
				chars[ index + 1 ] = HEX_ARRAY[ v & 0x0F ];

				if( l % i_Stride == 0 )
					chars[ index + 2 ] = BUNDLE_SEP;
			}
			return new string( chars );
		}
	}

	/// <summary>
	/// Runs the callback once, after the period following Start, unless Stop is called first.
	/// </summary>
	public class Timer
	{
		private readonly TimeSpan mPeriod;
		private readonly Action mCallback;
		private CancellationTokenSource mCancellation;
		private Stopwatch mTime;

		public Timer( TimeSpan t_Period, Action t_Callback )
		{
			mPeriod = t_Period;
			mCallback = t_Callback;
			mCancellation = new CancellationTokenSource( );
			mTime = new Stopwatch( );
		}

		public void Start()
		{
			// Reset so Elapsed measures only from this Start.
			mTime.Reset( );
			mTime.Start( ); 

			// A stopped timer starts again on a fresh source.
			if( mCancellation.IsCancellationRequested )
				mCancellation = new CancellationTokenSource( );
			// The callback checks the source that was current when Start ran, so a later Stop
			// still cancels this run.
			CancellationTokenSource cts = mCancellation; // safe copy
			Task.Delay( mPeriod, cts.Token )
				.ContinueWith( ( t, s ) =>
				{
					if( !cts.IsCancellationRequested )
						mCallback( );
					mTime.Stop( );
				},
				null );
		}

		public void Stop()
		{
			mTime.Stop( ); 
			// Canceled reads this source, so it stays true until the next Start.
			mCancellation.Cancel( );
		}

		public bool Canceled
		{
			get { return mCancellation.IsCancellationRequested; }
		}

		public TimeSpan Elapsed
		{
			get { return mTime.Elapsed; }
		}
	}
}
