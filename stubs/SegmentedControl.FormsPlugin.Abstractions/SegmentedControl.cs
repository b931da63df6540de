// Stand-in for the SegmentedControl plugin: the View the themes style, and its Android renderer's Init (nothing to set up).
using Xamarin.Forms;

namespace SegmentedControl.FormsPlugin.Abstractions
{
    /// <summary>
    /// Only stores the two colours the themes set; the renderer's Init registers nothing.
    /// </summary>
    public class SegmentedControl : View
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(SegmentedControl), Color.Default);

        public static readonly BindableProperty SelectedTextColorProperty =
            BindableProperty.Create(nameof(SelectedTextColor), typeof(Color), typeof(SegmentedControl), Color.Default);

        public Color TintColor
        {
            get { return (Color)GetValue(TintColorProperty); }
            set { SetValue(TintColorProperty, value); }
        }

        public Color SelectedTextColor
        {
            get { return (Color)GetValue(SelectedTextColorProperty); }
            set { SetValue(SelectedTextColorProperty, value); }
        }
    }
}

namespace SegmentedControl.FormsPlugin.Android
{
    public static class SegmentedControlRenderer
    {
        public static void Init()
        {
        }
    }
}
