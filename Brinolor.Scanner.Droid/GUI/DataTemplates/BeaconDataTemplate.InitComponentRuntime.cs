/*
 * Loads this view's layout from XAML at runtime, then binds seven named elements (shape view,
 * colored progress bar, grid, four labels) to their fields by name lookup.
 */
using System.CodeDom.Compiler;



namespace Brinolor.Scanner.GUI.DataTemplates

{        

    public partial class BeaconDataTemplate : global::Xamarin.Forms.ContentView
    {
        private void __InitComponentRuntime()
        {
            // This must run first, because the names looked up below exist only once the XAML has
            // been loaded into this view.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::Brinolor.Scanner.GUI.DataTemplates.BeaconDataTemplate));
            // Each string must match a name given in the XAML, and that element's type must match
            // the generic argument.
            rbvErros = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Brinolor.Common.GUI.Controls.ShapeView>(this, "rbvErros");
            pbProgress = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Brinolor.Common.GUI.Controls.ColoredProgressBarView>(this, "pbProgress");
            grSensors = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Grid>(this, "grSensors");
            lbSensor0 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbSensor0");
            lbSensor1 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbSensor1");
            lbSensor2 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbSensor2");
            lbSensor3 = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Label>(this, "lbSensor3");
        }
        
    }
}
