// Stand-in for SlideOverKit's MenuContainerPage: a ContentPage that shows and hides its slide menu.
using System;
using Xamarin.Forms;

namespace SlideOverKit
{
    /// <summary>
    /// Adds its slide menu as a child and unhides it at once, with no animation.
    /// </summary>
    public class MenuContainerPage : ContentPage
    {
        public MenuContainerPage()
        {
            HideMenuAction = () => SlideMenu?.Hide();
        }

        public SlideMenuView SlideMenu { get; set; }

        public Action HideMenuAction { get; set; }

        public void ShowMenu()
        {
            if (SlideMenu == null)
                return;
            if (!InternalChildren.Contains(SlideMenu))
                InternalChildren.Add(SlideMenu);
            SlideMenu.IsVisible = true;
            SlideMenu.IsShown = true;
        }

        public void HideMenu()
        {
            HideMenuAction();
        }
    }
}
