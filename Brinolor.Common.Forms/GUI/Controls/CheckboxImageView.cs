/*
 * All three bindable properties send their changes through static callbacks into UpdateSource, so
 * Source follows Checked whichever property was set first. A tap writes Checked through the
 * bindable property, so taps and bindings both raise CheckedChanged.
 */
using System;
using Xamarin.Forms;

namespace Brinolor.Common.GUI.Controls
{
	/*
	 * An image that works as a check box: a tap flips Checked, the image shows CheckedImage or
	 * UncheckedImage, and CheckedChanged tells the new value.
	 */
	public class CheckboxImageView : Image
	{
		/// <summary>
		/// The default is false. Xamarin only calls OnCheckedChanged when the stored value really
		/// changes, so setting the same value again raises no event.
		/// </summary>
		public static readonly BindableProperty CheckedProperty =
			BindableProperty.Create( nameof( Checked ), typeof( bool ), typeof( CheckboxImageView ), false, propertyChanged: OnCheckedChanged );
		public static readonly BindableProperty CheckedImageProperty =
			BindableProperty.Create( nameof( CheckedImage ), typeof( ImageSource ), typeof( CheckboxImageView ), null, propertyChanged: OnImageChanged );
		public static readonly BindableProperty UncheckedImageProperty =
			BindableProperty.Create( nameof( UncheckedImage ), typeof( ImageSource ), typeof( CheckboxImageView ), null, propertyChanged: OnImageChanged );

		public event EventHandler<bool> CheckedChanged;

		public CheckboxImageView()
		{
			var tap = new TapGestureRecognizer( );
			tap.Tapped += ( s, e ) => Checked = !Checked;
			GestureRecognizers.Add( tap );
		}

		public bool Checked
		{
			get { return (bool) GetValue( CheckedProperty ); }
			set { SetValue( CheckedProperty, value ); }
		}

		public ImageSource CheckedImage
		{
			get { return (ImageSource) GetValue( CheckedImageProperty ); }
			set { SetValue( CheckedImageProperty, value ); }
		}

		public ImageSource UncheckedImage
		{
			get { return (ImageSource) GetValue( UncheckedImageProperty ); }
			set { SetValue( UncheckedImageProperty, value ); }
		}

		private void UpdateSource()
		{
			// A null image for the current state clears Source; for example, Checked true with
			// only UncheckedImage set shows nothing.
			Source = Checked ? CheckedImage : UncheckedImage;
		}

		private static void OnImageChanged( BindableObject bindable, object oldValue, object newValue )
		{
			( (CheckboxImageView) bindable ).UpdateSource( );
		}

		private static void OnCheckedChanged( BindableObject bindable, object oldValue, object newValue )
		{
			var view = (CheckboxImageView) bindable;
			view.UpdateSource( );
			// Source is updated before handlers run, so a handler already sees the new image; the
			// value passed on is newValue, not a second read of the property.
			view.CheckedChanged?.Invoke( view, (bool) newValue );
		}
	}
}
