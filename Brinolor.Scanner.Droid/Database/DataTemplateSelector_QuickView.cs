/*
 * Chooses the quick-view template for a sensor from its runtime type, with HDC1010 views serving
 * several sensor families.
 */
using Xamarin.Forms;
using Brinolor.Common.GUI.Controls;
using Brinolor.BeaconsLib.Sensors.HDC1010;
using Brinolor.BeaconsLib.Sensors.BPW34S;
using Brinolor.Scanner.GUI.DataTemplates.HDC1010;
using Brinolor.Scanner.GUI.DataTemplates.BPW34S;
using Brinolor.BeaconsLib.Sensors.SHT20;

namespace Brinolor.Scanner.Database
{

	public class DataTemplateSelector_QuickView : TypeTemplateSelector
	{
		public DataTemplateSelector_QuickView() : base()
		{
			// The SHT20 sensors, including the one-byte variants, reuse the HDC1010 temperature
			// and humidity quick views.
			TypesTemplates = new System.Collections.Generic.Dictionary<System.Type, Xamarin.Forms.ContentView>
			{
				{ typeof(BPW34S_Photodiode),    new BPW34S_Photodiode_QuickView() },

				{ typeof(HDC1010_Temperature),    new HDC1010_Temperature_QuickView() },
				{ typeof(HDC1010_Humidity),    new HDC1010_Humidity_QuickView() },

				{ typeof(SHT20_Temperature),    new HDC1010_Temperature_QuickView() },
				{ typeof(SHT20_Humidity),    new HDC1010_Humidity_QuickView() }, 
				{ typeof(SHT20_Temperature_OneByte),    new HDC1010_Temperature_QuickView() },
				{ typeof(SHT20_Humidity_OneByte),    new HDC1010_Humidity_QuickView() }
			};
			// Any sensor type not in the map gets an empty ContentView, so it shows nothing.
			NotFoundTemplate = new Xamarin.Forms.DataTemplate(() => new ContentView { Content = null });
		}
	}
}
