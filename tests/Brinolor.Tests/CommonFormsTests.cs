/*
 * Exercises the shared Forms helpers: resource translation and the Lang extension, the humanizing,
 * time, calibration and enumerable converters, the Timer, and the checkbox image view. Tests that
 * change a static culture or CurrentCulture either set every value they read or restore the old
 * one in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Brinolor.Common.GUI.Controls;
using Brinolor.Common.GUI.Converters;
using Xamarin.Forms;
using Xunit;

namespace Brinolor.Tests
{
	// Translation and the converters' cultures are static, as the app sets them once: these tests run alone.
	[CollectionDefinition( "CommonForms", DisableParallelization = true )]
	public class CommonFormsCollection
	{
	}

	[Collection( "CommonForms" )]
	public class CommonFormsTests
	{
		private static readonly CultureInfo En = CultureInfo.GetCultureInfo( "en" );
		private static readonly CultureInfo Pl = CultureInfo.GetCultureInfo( "pl-pl" );

		[Fact]
		public void Translation_GivesTheInitCultureText_FallsBackToNeutralThenToTheKey_AndLangGivesIt()
		{
			// Polish becomes the default culture, so calls without a culture, or with null, return
			// Polish text. A key missing from Polish falls back to the neutral resources, and a
			// key missing everywhere comes back unchanged.
			Translation.Init( "Brinolor.Tests.Resx.TestLang", typeof( CommonFormsTests ).Assembly, Pl );

			Assert.Equal( "Cześć", Translation.GetString( "Hello" ) );
			Assert.Equal( "Cześć", Translation.GetString( "Hello", null ) );
			Assert.Equal( "Hello", Translation.GetString( "Hello", En ) );
			Assert.Equal( "Base text", Translation.GetString( "OnlyBase" ) );
			Assert.Equal( "NoSuchKey", Translation.GetString( "NoSuchKey" ) );

			// The markup extension resolves through the same Polish setup, and a null service
			// provider is enough for it.
			Assert.Equal( "Cześć", new Lang { TextId = "Hello" }.ProvideValue( null ) );
		}

		[Theory]
		[InlineData( "pl-pl", "przed 5 minutami", "1 godzina, 30 minut" )]
		public void HumanizingConverters_SpeakTheSetCulture( string culture, string ago, string duration )
		{
			// The text culture comes from these static properties and not from the culture
			// argument, so passing English below still gives Polish text.
			DateTimeHumanizeConverter.CultureInfo = CultureInfo.GetCultureInfo( culture );
			TimeSpanToElegantConverter.CultureInfo = CultureInfo.GetCultureInfo( culture );

			Assert.Equal( ago, new DateTimeHumanizeConverter( ).Convert( DateTime.UtcNow.AddMinutes( -5 ), typeof( string ), null, En ) );
			Assert.Equal( duration, new TimeSpanToElegantConverter( ).Convert( TimeSpan.FromMinutes( 90 ), typeof( string ), null, En ) );
		}

		[Fact]
		public void CalibrationText_ReadsTheReadingInTheCultureItIsWrittenIn()
		{
			var before = CultureInfo.CurrentCulture;
			// Polish uses a comma as its decimal mark, yet the parameter "0.5" must still be read
			// as a half, and the expected 0.75 equals 1.5 × 0.5.
			CultureInfo.CurrentCulture = Pl;
			try
			{
				Assert.Equal( 0.75f, new Brinolor.Scanner.GUI.Converters.CalibrationTxtConverter( ).Convert( 1.5f, typeof( string ), "0.5", Pl ) );
			}
			finally
			{
				CultureInfo.CurrentCulture = before;
			}
		}

		[Fact]
		public void TimeConverters_ConvertBothWays()
		{
			var utc = new DateTime( 2020, 6, 1, 12, 0, 0, DateTimeKind.Utc );
			var c = new DateTimeUTCtoLocalConverter( );
			var local = (DateTime) c.Convert( utc, typeof( string ), null, En );
			Assert.Equal( DateTimeKind.Local, local.Kind );
			// DateTime equality compares ticks only, so this checks that the local value equals
			// the UTC instant plus the machine's offset at that instant, and ConvertBack must
			// restore the original.
			Assert.Equal( utc + TimeZoneInfo.Local.GetUtcOffset( utc ), DateTime.SpecifyKind( local, DateTimeKind.Utc ) );
			Assert.Equal( utc, c.ConvertBack( local, typeof( DateTime ), null, En ) );

			var ms = new TimeSpanToMillisecondsConverter( );
			Assert.Equal( 1500.0, ms.Convert( TimeSpan.FromSeconds( 1.5 ), typeof( double ), null, En ) );
			// ConvertBack must accept the milliseconds both as a string and as a double.
			Assert.Equal( TimeSpan.FromMilliseconds( 250 ), ms.ConvertBack( "250", typeof( TimeSpan ), null, En ) );
			Assert.Equal( TimeSpan.FromMilliseconds( 250 ), ms.ConvertBack( 250.0, typeof( TimeSpan ), null, En ) );
		}

		[Fact]
		public void EnumerableConverters_TellElementsAndPickByIndex()
		{
			var has = new HasElementsConverter( );
			var none = new HasNoElementsConverter( );
			// Both null and an empty list count as having no elements, so the two converters
			// always give opposite answers.
			foreach( var (value, expected) in new (object, bool)[ ] { (null, false), (new List<int>( ), false), (new List<int> { 1 }, true) } )
			{
				Assert.Equal( expected, has.Convert( value, typeof( bool ), null, En ) );
				Assert.Equal( !expected, none.Convert( value, typeof( bool ), null, En ) );
			}

			var element = new ElementFromEnumerableConverter( );
			var list = new List<string> { "a", "b" };
			// The index arrives as the string "1" and is parsed to pick "b", while an index past
			// the end, or a null source, gives null.
			Assert.Equal( "b", element.Convert( list, typeof( object ), "1", En ) );
			Assert.Null( element.Convert( list, typeof( object ), 5, En ) );
			Assert.Null( element.Convert( null, typeof( object ), "0", En ) );
		}

		[Fact]
		public void Timer_StopCancelsTheRunAndTellsIt_AStartAfterwardsFiresAgain()
		{
			var fired = new System.Threading.SemaphoreSlim( 0 );
			var timer = new Brinolor.Timer( TimeSpan.FromMilliseconds( 100 ), ( ) => fired.Release( ) );
			timer.Start( );
			// Stop comes before the 100 ms interval elapses, and waiting 400 ms confirms that the
			// callback never ran.
			timer.Stop( );
			Assert.True( timer.Canceled );
			Assert.False( fired.Wait( 400 ) );

			// A new Start must clear Canceled and fire again.
			timer.Start( );
			Assert.False( timer.Canceled );
			Assert.True( fired.Wait( 5000 ) );
		}

		[Fact]
		public void CheckboxImageView_TapFlipsChecked_SwapsImage_RaisesCheckedChanged()
		{
			var on = ImageSource.FromFile( "Battery_Filter_On.png" );
			var off = ImageSource.FromFile( "Battery_Filter_Off.png" );
			var view = new CheckboxImageView { CheckedImage = on, UncheckedImage = off };
			var raised = new List<(object, bool)>( );
			view.CheckedChanged += ( s, e ) => raised.Add( (s, e) );
			// A fresh view is unchecked and shows UncheckedImage.
			Assert.Same( off, view.Source );

			// The view must carry exactly one recognizer, a tap, which the test fires directly.
			var tap = Assert.IsType<TapGestureRecognizer>( Assert.Single( view.GestureRecognizers ) );
			tap.SendTapped( view );
			Assert.True( view.Checked );
			Assert.Same( on, view.Source );
			tap.SendTapped( view );
			Assert.False( view.Checked );
			Assert.Same( off, view.Source );
			// Each tap raises CheckedChanged with the view as sender and the new state.
			Assert.Equal( new[ ] { ((object) view, true), (view, false) }, raised );
		}
	}
}
