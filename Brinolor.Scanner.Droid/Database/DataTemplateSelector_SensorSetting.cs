/*
 * Chooses the settings view for a sensor from its runtime type, covering the HDC1010 temperature
 * and humidity sensors and the BPW34S photodiode.
 */
using Xamarin.Forms;
using Brinolor.Common.GUI.Controls;
using Brinolor.BeaconsLib.Sensors.HDC1010;
using Brinolor.BeaconsLib.Sensors.BPW34S;
using Brinolor.Scanner.GUI.DataTemplates.HDC1010;
using Brinolor.Scanner.GUI.DataTemplates.BPW34S;

namespace Brinolor.Scanner.Database
{
	public class DataTemplateSelector_SensorSetting : TypeTemplateSelector
	{
		public DataTemplateSelector_SensorSetting() : base()
		{
			TypesTemplates = new System.Collections.Generic.Dictionary<System.Type, Xamarin.Forms.ContentView>
			{
				{ typeof(HDC1010_Temperature),    new HDC1010_Temperature_Settings() },
				{ typeof(HDC1010_Humidity),    new HDC1010_Humidity_Settings() },
				{ typeof(BPW34S_Photodiode),    new BPW34S_Photodiode_Settings() }
			};
			// SHT20 sensors have no entry here, so they fall through to this empty view.
			NotFoundTemplate = new Xamarin.Forms.DataTemplate(() => new ContentView { Content = null });
		}
	}
}
