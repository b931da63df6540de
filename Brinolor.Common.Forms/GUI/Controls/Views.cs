/*
 * Each class here only declares bindable properties with their defaults and stores them through
 * GetValue and SetValue. Nothing here checks, clamps or draws the values. Defaults are zero
 * progress, Color.Default and a wheel size of 1.
 */
using Xamarin.Forms;

namespace Brinolor.Common.GUI.Controls
{
	/*
	 * Views whose drawing is done by a native renderer: here they hold the properties the
	 * pages set and style.
	 */

	/* A label whose Text is HTML. */
	public class HtmlLabel : Label
	{
	}

	/* An entry for numbers: numeric keyboard. */
	public class NumericEntry : Entry
	{
		public NumericEntry()
		{
			// Keyboard.Numeric only picks the on-screen keyboard; Text stays a string and nothing
			// here rejects non-digit input, so readers must parse it themselves.
			Keyboard = Keyboard.Numeric;
		}
	}

	/* A thin bar filled to Progress (0..1). */
	public class ColoredProgressBarView : View
	{
		/// <summary>
		/// Progress is stored as given, so a binding can set values outside 0..1 and whatever reads
		/// it has to cope with that.
		/// </summary>
		public static readonly BindableProperty ProgressProperty =
			BindableProperty.Create( nameof( Progress ), typeof( double ), typeof( ColoredProgressBarView ), 0d );
		/// <summary>
		/// Color.Default means no colour was chosen, so the foreground stays unset until a style or
		/// page assigns one.
		/// </summary>
		public static readonly BindableProperty ForegroundColorProperty =
			BindableProperty.Create( nameof( ForegroundColor ), typeof( Color ), typeof( ColoredProgressBarView ), Color.Default );

		public double Progress
		{
			get { return (double) GetValue( ProgressProperty ); }
			set { SetValue( ProgressProperty, value ); }
		}

		public Color ForegroundColor
		{
			get { return (Color) GetValue( ForegroundColorProperty ); }
			set { SetValue( ForegroundColorProperty, value ); }
		}
	}

	/* A ring gauge filled to Progress (0..1). */
	public class CircularProgress : View
	{
		public static readonly BindableProperty ProgressProperty =
			BindableProperty.Create( nameof( Progress ), typeof( double ), typeof( CircularProgress ), 0d );
		/// <summary>
		/// WheelSize starts at 1 and accepts any int, including zero or negative values, with no
		/// check here.
		/// </summary>
		public static readonly BindableProperty WheelSizeProperty =
			BindableProperty.Create( nameof( WheelSize ), typeof( int ), typeof( CircularProgress ), 1 );
		public static readonly BindableProperty ProgressColorProperty =
			BindableProperty.Create( nameof( ProgressColor ), typeof( Color ), typeof( CircularProgress ), Color.Default );
		public static readonly BindableProperty ProgressBackgroundColorProperty =
			BindableProperty.Create( nameof( ProgressBackgroundColor ), typeof( Color ), typeof( CircularProgress ), Color.Default );

		public double Progress
		{
			get { return (double) GetValue( ProgressProperty ); }
			set { SetValue( ProgressProperty, value ); }
		}

		public int WheelSize
		{
			get { return (int) GetValue( WheelSizeProperty ); }
			set { SetValue( WheelSizeProperty, value ); }
		}

		public Color ProgressColor
		{
			get { return (Color) GetValue( ProgressColorProperty ); }
			set { SetValue( ProgressColorProperty, value ); }
		}

		public Color ProgressBackgroundColor
		{
			get { return (Color) GetValue( ProgressBackgroundColorProperty ); }
			set { SetValue( ProgressBackgroundColorProperty, value ); }
		}
	}

	/* A picker of durations; the themes set its TextColor. */
	public class DurationPickerView : View
	{
		/// <summary>
		/// View has no TextColor of its own, so this property gives styles and themes something to
		/// set.
		/// </summary>
		public static readonly BindableProperty TextColorProperty =
			BindableProperty.Create( nameof( TextColor ), typeof( Color ), typeof( DurationPickerView ), Color.Default );

		public Color TextColor
		{
			get { return (Color) GetValue( TextColorProperty ); }
			set { SetValue( TextColorProperty, value ); }
		}
	}

	/* A shape filled with Color. */
	public class ShapeView : View
	{
		/// <summary>
		/// Registered under the name Color, so XAML and styles set it as Color, with Color.Default
		/// until then.
		/// </summary>
		public static readonly BindableProperty ColorProperty =
			BindableProperty.Create( nameof( Color ), typeof( Color ), typeof( ShapeView ), Color.Default );

		public Color Color
		{
			get { return (Color) GetValue( ColorProperty ); }
			set { SetValue( ColorProperty, value ); }
		}
	}
}
