// Stand-in for SlideOverKit's SlideMenuView: a ContentView that starts hidden until its page shows it.
using Xamarin.Forms;

namespace SlideOverKit
{
    /// <summary>
    /// Holds the menu's layout and animation settings as bindable values that nothing here reads;
    /// showing and hiding only set IsVisible and IsShown.
    /// </summary>
    public enum MenuOrientation
    {
        TopToBottom,
        BottomToTop,
        LeftToRight,
        RightToLeft
    }

    public class SlideMenuView : ContentView
    {
        public static readonly BindableProperty AnimationDurationMillisecondProperty =
            BindableProperty.Create(nameof(AnimationDurationMillisecond), typeof(int), typeof(SlideMenuView), 250);

        public static readonly BindableProperty IsFullScreenProperty =
            BindableProperty.Create(nameof(IsFullScreen), typeof(bool), typeof(SlideMenuView), false);

        public static readonly BindableProperty MenuOrientationsProperty =
            BindableProperty.Create(nameof(MenuOrientations), typeof(MenuOrientation), typeof(SlideMenuView), MenuOrientation.LeftToRight);

        public static readonly BindableProperty BackgroundViewColorProperty =
            BindableProperty.Create(nameof(BackgroundViewColor), typeof(Color), typeof(SlideMenuView), Color.Transparent);

        public SlideMenuView()
        {
            // Starts hidden, so the menu appears only once the page's ShowMenu runs.
            IsVisible = false;
        }

        public int AnimationDurationMillisecond
        {
            get { return (int)GetValue(AnimationDurationMillisecondProperty); }
            set { SetValue(AnimationDurationMillisecondProperty, value); }
        }

        public bool IsFullScreen
        {
            get { return (bool)GetValue(IsFullScreenProperty); }
            set { SetValue(IsFullScreenProperty, value); }
        }

        public MenuOrientation MenuOrientations
        {
            get { return (MenuOrientation)GetValue(MenuOrientationsProperty); }
            set { SetValue(MenuOrientationsProperty, value); }
        }

        public Color BackgroundViewColor
        {
            get { return (Color)GetValue(BackgroundViewColorProperty); }
            set { SetValue(BackgroundViewColorProperty, value); }
        }

        public bool IsShown { get; internal set; }

        /// <summary>
        /// Hides through the page's hide action, so what the page chained onto it runs too.
        /// </summary>
        public void HideWithoutAnimations()
        {
            var page = Parent as MenuContainerPage;
            if (page != null)
            {
                page.HideMenu();
                return;
            }
            Hide();
        }

        internal void Hide()
        {
            IsVisible = false;
            IsShown = false;
        }
    }
}
