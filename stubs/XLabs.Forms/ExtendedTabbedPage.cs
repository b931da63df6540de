// Stand-in for XLabs.Forms' ExtendedTabbedPage: a TabbedPage with the tint and swipe settings the app sets.
using Xamarin.Forms;

namespace XLabs.Forms.Controls
{
    public class ExtendedTabbedPage : TabbedPage
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(ExtendedTabbedPage), Color.Default);

        public static readonly BindableProperty BarTintColorProperty =
            BindableProperty.Create(nameof(BarTintColor), typeof(Color), typeof(ExtendedTabbedPage), Color.Default);

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }

        public Color BarTintColor
        {
            get { return (Color)GetValue(BarTintColorProperty); }
            set { SetValue(BarTintColorProperty, value); }
        }

        public bool SwipeEnabled { get; set; }
    }
}
