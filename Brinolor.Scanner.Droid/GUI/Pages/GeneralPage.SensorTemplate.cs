/*
 * Builds the row template for the sensor list on the general page, plus the run-time XAML loader
 * that finds svRoot and lvBeacons. Each row is a three-column grid with an icon, a name and an
 * on/off switch. The icon and name get the whole item through converters, and the switch reads
 * BeaconSetting.IsOn. Converters are looked up on the page first, then in the application
 * resources.
 */
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Pages
{
    public partial class GeneralPage
    {
	    /// <summary>
	    /// FindByName only resolves after LoadFromXaml has built the page's name scope, so the load
	    /// must come first.
	    /// </summary>
	    private void __InitComponentRuntime()
	    {
		    global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::Brinolor.Scanner.GUI.Pages.GeneralPage));
		    svRoot = this.FindByName<global::Xamarin.Forms.ScrollView>("svRoot");
		    lvBeacons = this.FindByName<global::DLToolkit.Forms.Controls.FlowListView>("lvBeacons");
	    }

	    private DataTemplate CreateSensorTemplate()
	    {
		    return new DataTemplate(() =>
		    {
			    var grid = new Grid
			    {
				    ColumnSpacing = 5,
				    HorizontalOptions = LayoutOptions.Fill
			    };
			    // Outer columns size to their content and the middle star column takes what is
			    // left, so a long name stretches between the icon and the switch. The icon sets no
			    // column and so sits in column 0.
			    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
			    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
			    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

			    var icon = new Image
			    {
				    Margin = new Thickness(1),
				    HeightRequest = 30,
				    WidthRequest = 30,
				    HorizontalOptions = LayoutOptions.Center,
				    VerticalOptions = LayoutOptions.Center
			    };
			    // Path "." hands the whole bound item to the converter, not one of its properties.
			    icon.SetBinding(Image.SourceProperty, new Binding(".", converter: (IValueConverter)FindResource("cSensorIcon")));
			    grid.Children.Add(icon);

			    var name = new Label
			    {
				    VerticalOptions = LayoutOptions.Center
			    };
			    Grid.SetColumn(name, 1);
			    name.SetBinding(Label.TextProperty, new Binding(".", converter: (IValueConverter)FindResource("cSensorToName")));
			    grid.Children.Add(name);

			    var swIsOn = new Switch
			    {
				    HorizontalOptions = LayoutOptions.End,
				    VerticalOptions = LayoutOptions.Center
			    };
			    Grid.SetColumn(swIsOn, 2);
			    // OneWay means the switch shows the setting but never writes it back. Any change
			    // on toggle has to come from swIsOn_Toggled.
			    swIsOn.SetBinding(Switch.IsToggledProperty, new Binding("BeaconSetting.IsOn", BindingMode.OneWay));
			    swIsOn.Toggled += swIsOn_Toggled;
			    grid.Children.Add(swIsOn);

			    return new ContentView
			    {
				    HorizontalOptions = LayoutOptions.Fill,
				    Content = grid
			    };
		    });
	    }

	    private object FindResource(string key)
	    {
		    object value;
		    // A page-level entry with the same key overrides the application-wide one.
		    if (Resources != null && Resources.TryGetValue(key, out value))
			    return value;
		    // The ResourceDictionary indexer throws if the application resources lack the key too.
		    return Application.Current.Resources[key];
	    }
    }
}
