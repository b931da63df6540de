/*
 * Sets up the master-detail root page, putting a MasterPage into Master and keeping it in the
 * masterPage field. When a XAML file provider returns something for this type, the page loads from
 * XAML at run time. Otherwise InitializeComponent builds the same master in code and registers it
 * by name.
 */
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Pages
{
	public class MainPage : MasterDetailPage
	{
		private MasterPage masterPage;

		public MainPage ()
		{
			this.InitializeComponent ();
		}

		void InitializeComponent ()
		{
			// Both checks are needed: the provider delegate may be unset, or it may return null
			// for this type.
			if (Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider != null && Xamarin.Forms.Xaml.Internals.XamlLoader.XamlFileProvider (GetType ()) != null) {
				__InitComponentRuntime ();
				return;
			}
			var __frm_root = this;
			var __frm_masterPage = new global::Brinolor.Scanner.GUI.Pages.MasterPage();
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(__frm_root, new global::Xamarin.Forms.Internals.NameScope());
			// The master page shares the root's name scope, so "masterPage" and any names inside
			// it resolve from the root.
			global::Xamarin.Forms.Internals.NameScope.SetNameScope(__frm_masterPage, global::Xamarin.Forms.Internals.NameScope.GetNameScope(__frm_root));
			global::Xamarin.Forms.Internals.NameScope.GetNameScope(__frm_root).RegisterName ("masterPage", __frm_masterPage);
			__frm_root.masterPage = __frm_masterPage;
			__frm_root.Master = (global::Xamarin.Forms.Page)__frm_masterPage;
		}

		private void __InitComponentRuntime ()
		{
			global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::Brinolor.Scanner.GUI.Pages.MainPage));
			masterPage = this.FindByName<global::Brinolor.Scanner.GUI.Pages.MasterPage>("masterPage");
		}
	}
}
