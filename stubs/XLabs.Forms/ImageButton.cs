// Stand-in for XLabs.Forms' ImageButton: a Button that also carries an image.
using Xamarin.Forms;

namespace XLabs.Forms.Controls
{
    /// <summary>
    /// Only ImageToLeft is defined here, while XLabs' ImageOrientation also offers other placements
    /// such as image on top or to the right.
    /// </summary>
    public enum ImageOrientation
    {
        ImageToLeft
    }

    public class ImageButton : Button
    {
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(ImageSource), typeof(ImageButton), null,
                propertyChanged: (b, o, n) => ((ImageButton)b).ImageSource = (ImageSource)n);

        public static readonly BindableProperty OrientationProperty =
            BindableProperty.Create(nameof(Orientation), typeof(ImageOrientation), typeof(ImageButton), ImageOrientation.ImageToLeft);

        public static readonly BindableProperty ImageWidthRequestProperty =
            BindableProperty.Create(nameof(ImageWidthRequest), typeof(int), typeof(ImageButton), 0);

        public static readonly BindableProperty ImageHeightRequestProperty =
            BindableProperty.Create(nameof(ImageHeightRequest), typeof(int), typeof(ImageButton), 0);

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public ImageOrientation Orientation
        {
            get { return (ImageOrientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        public int ImageWidthRequest
        {
            get { return (int)GetValue(ImageWidthRequestProperty); }
            set { SetValue(ImageWidthRequestProperty, value); }
        }

        public int ImageHeightRequest
        {
            get { return (int)GetValue(ImageHeightRequestProperty); }
            set { SetValue(ImageHeightRequestProperty, value); }
        }
    }
}
