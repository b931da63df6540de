// Stand-in for Xamarin.Forms.Platform.Android's FormsAppCompatActivity and its platform: the shown application and its modal stack.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
	public class FormsAppCompatActivity : global::Android.Support.V7.App.AppCompatActivity
	{
		/// <summary>
		/// Both resource ids are only stored here; the real activity inflates its toolbar and tab
		/// layout from them.
		/// </summary>
		public static int ToolbarResource { get; set; }

		public static int TabLayoutResource { get; set; }

		protected override void OnCreate(global::Android.OS.Bundle savedInstanceState) => base.OnCreate(savedInstanceState);

		/// <summary>Shows the application: its MainPage becomes the root of the screen.</summary>
		protected void LoadApplication(Application application)
		{
			if (application == null) throw new ArgumentNullException(nameof(application));
			Xamarin.Forms.Application.SetCurrentApplication(application);
			ScreenPlatform.Show(application);
		}

		/// <summary>Back goes to the page on top first; unhandled, the activity finishes.</summary>
		public override void OnBackPressed()
		{
			if (ScreenPlatform.Current?.SendBackButtonPressed() == true) return;
			base.OnBackPressed();
		}
	}

	/// <summary>The window of the shown application: root page and modal stack, as Application.NavigationProxy's inner navigation.</summary>
	public sealed class ScreenPlatform : INavigation
	{
		readonly List<Page> modals = new List<Page>();

		ScreenPlatform() { }

		public static ScreenPlatform Current { get; private set; }

		public Page Root { get; private set; }

		/// <summary>The modal page on top, else the root.</summary>
		public Page TopPage => modals.Count > 0 ? modals[modals.Count - 1] : Root;

		public IReadOnlyList<Page> ModalStack => modals;

		public IReadOnlyList<Page> NavigationStack => Root == null ? new List<Page>() : new List<Page> { Root };

		internal static void Show(Application application)
		{
			var platform = new ScreenPlatform();
			Current = platform;
			application.NavigationProxy.Inner = platform;
			application.PropertyChanged += (s, e) =>
			{
				if (e.PropertyName == nameof(Xamarin.Forms.Application.MainPage) && Current == platform) platform.SetRoot(application.MainPage);
			};
			platform.SetRoot(application.MainPage);
		}

		void SetRoot(Page page)
		{
			if (page == Root) return;
			if (Root != null) SendDisappearing(Root);
			modals.Clear();
			Root = page;
			if (page == null) return;
			EnablePages(page);
			SendAppearing(page);
		}

		/// <summary>Marks the page and the pages it holds as rendered, so their alerts are shown.</summary>
		public static void EnablePages(Page page)
		{
			if (!page.IsPlatformEnabled) page.IsPlatformEnabled = true;
			if (page is NavigationPage navigation && hooked.Add(navigation)) Hook(navigation);
			foreach (var child in ((IElementController)page).LogicalChildren)
				if (child is Page p) EnablePages(p);
		}

		static readonly HashSet<NavigationPage> hooked = new HashSet<NavigationPage>();

		/// <summary>Pushes and pops of a NavigationPage make its pages disappear and appear, as its renderer does.</summary>
		static void Hook(NavigationPage navigation)
		{
			var controller = (INavigationPageController)navigation;
			controller.PushRequested += (s, e) =>
			{
				var stack = navigation.Pages.ToList();
				if (stack.Count > 1) stack[stack.Count - 2].SendDisappearing();
				EnablePages(e.Page);
				e.Page.SendAppearing();
			};
			controller.PopRequested += (s, e) =>
			{
				var stack = navigation.Pages.ToList();
				e.Page.SendDisappearing();
				var index = stack.IndexOf(e.Page);
				if (index > 0) stack[index - 1].SendAppearing();
			};
			controller.PopToRootRequested += (s, e) =>
			{
				navigation.CurrentPage?.SendDisappearing();
				navigation.RootPage?.SendAppearing();
			};
		}

		static void SendAppearing(Page page)
		{
			page.SendAppearing();
			if (page is MasterDetailPage mdp)
			{
				mdp.Master?.SendAppearing();
				mdp.Detail?.SendAppearing();
			}
		}

		static void SendDisappearing(Page page)
		{
			page.SendDisappearing();
			if (page is MasterDetailPage mdp)
			{
				mdp.Master?.SendDisappearing();
				mdp.Detail?.SendDisappearing();
			}
		}

		internal bool SendBackButtonPressed() => TopPage?.SendBackButtonPressed() == true;

		public Task PushModalAsync(Page page) => PushModalAsync(page, true);

		/// <summary>
		/// The animated flag is ignored and the page appears at once with the task already
		/// complete, unlike the real platform, which can animate the push.
		/// </summary>
		public Task PushModalAsync(Page page, bool animated)
		{
			var previous = TopPage;
			if (previous != null) SendDisappearing(previous);
			modals.Add(page);
			EnablePages(page);
			SendAppearing(page);
			return Task.CompletedTask;
		}

		public Task<Page> PopModalAsync() => PopModalAsync(true);

		public Task<Page> PopModalAsync(bool animated)
		{
			if (modals.Count == 0) throw new InvalidOperationException("PopModalAsync failed because modal stack is currently empty.");
			var page = modals[modals.Count - 1];
			modals.RemoveAt(modals.Count - 1);
			SendDisappearing(page);
			if (TopPage != null) SendAppearing(TopPage);
			return Task.FromResult(page);
		}

		static InvalidOperationException NoGlobalNavigation(string what) =>
			new InvalidOperationException(what + " is not supported globally on Android, please use a NavigationPage.");

		public void InsertPageBefore(Page page, Page before) => throw NoGlobalNavigation("InsertPageBefore");
		public Task<Page> PopAsync() => throw NoGlobalNavigation("PopAsync");
		public Task<Page> PopAsync(bool animated) => throw NoGlobalNavigation("PopAsync");
		public Task PopToRootAsync() => throw NoGlobalNavigation("PopToRootAsync");
		public Task PopToRootAsync(bool animated) => throw NoGlobalNavigation("PopToRootAsync");
		public Task PushAsync(Page page) => throw NoGlobalNavigation("PushAsync");
		public Task PushAsync(Page page, bool animated) => throw NoGlobalNavigation("PushAsync");
		public void RemovePage(Page page) => throw NoGlobalNavigation("RemovePage");
	}
}
