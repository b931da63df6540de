/*
 * Chooses the settings view for an alert from its runtime type: temperature alerts and humidity
 * alerts each map to their own template view.
 */
using Xamarin.Forms;
using Brinolor.Common.GUI.Controls;
using Brinolor.Scanner.GUI.DataTemplates.Alerts;
using Brinolor.BeaconsLib.Alerts;

namespace Brinolor.Scanner.Database
{
	public class DataTemplateSelector_AlertSetting : TypeTemplateSelector
	{
		public DataTemplateSelector_AlertSetting() : base()
		{
			TypesTemplates = new System.Collections.Generic.Dictionary<System.Type, Xamarin.Forms.ContentView>
			{
				{ typeof(TemperatureScriptAlert),    new TemperatureScriptAlert_DataTemplate() },
                { typeof(HumidityScriptAlert),    new HumidityScriptAlert_DataTemplate() }
            };
		}
	}
}
