/*
 * Shows a temperature alert's minimum period and temperature range in entry fields and a unit
 * picker, and writes edits back to the alert. After a valid edit, it asks the alert's beacon view
 * model to rebuild the alert. When the binding context changes, the fields are filled while
 * BlockNotify is true, so the edit handlers ignore those writes. A period edit applies when its
 * entry completes, and a limit edit applies when a limit field loses focus.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using XLabs;

using Brinolor.BeaconsLib.Alerts;
using Brinolor.BeaconsLib.Models.ViewModels;

namespace Brinolor.Scanner.GUI.DataTemplates.Alerts
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class TemperatureScriptAlert_DataTemplate : ContentView
    {
        public EventHandler evChanged;

        public TemperatureScriptAlert_DataTemplate ()
        {
            InitializeComponent ();
        }

        protected override void OnBindingContextChanged()
        {
            // Set before the fields are written so the handlers return early; if the context is
            // not a TemperatureScriptAlert, it stays true.
            BlockNotify = true;
            base.OnBindingContextChanged();
            if(!(BindingContext is TemperatureScriptAlert alert))
                return;
            TimeSpan minPeriod = alert.MinPeriod;
            // Minutes is the minutes component, not the total: 90 seconds shows as 1.5 with index
            // 0, 30 seconds as 30 with index 1, and exactly one hour as 3600 seconds.
            if(minPeriod.Minutes > 0)
            {
                tbMinPeriod.Text = minPeriod.TotalMinutes.ToString();
                pMinPeriodRange.SelectedIndex = 0;
            }
            else
            {
                tbMinPeriod.Text = minPeriod.TotalSeconds.ToString();
                pMinPeriodRange.SelectedIndex = 1;
            }
            BlockNotify = false;
        }

        private void tbMinPeriod_Completed(object sender, EventArgs e)
        {
            if (BlockNotify)
                return;
            // Unparsable text becomes a zero period; picker index 0 means minutes and any other
            // index means seconds.
            if (!float.TryParse(tbMinPeriod.Text, out float period))
            {
                period = 0.0f;
            }
            TemperatureScriptAlert alert = BindingContext as TemperatureScriptAlert;
            alert.MinPeriod = pMinPeriodRange.SelectedIndex == 0 ?
                TimeSpan.FromMinutes(period) :
                TimeSpan.FromSeconds(period);
            ((alert.Beacon as BrinolorBeacon_v0_VM)).RecreateAlerts(alert);
        }

        private void Range_Unfocused(object sender, FocusEventArgs e)
        {
            if(BlockNotify)
                return;
            TemperatureScriptAlert alert = BindingContext as TemperatureScriptAlert;
            // An emptied limit takes the other limit's text, and the alert is left unchanged.
            if(string.IsNullOrEmpty((sender as Entry).Text))
            {
                if(sender == tbMin)
                    tbMin.Text = tbMax.Text;
                else
                    tbMax.Text = tbMin.Text;
            }
            else
            {
                // Each limit is parsed and stored in turn; a bad value restores that field from
                // the alert and stops, so the max is not read after a bad min.
                if(!float.TryParse(tbMin.Text, out float min))
                {
                    tbMin.Text = alert.MinTemperature.ToString();
                    return;
                }
                alert.MinTemperature = min;
                if(!float.TryParse(tbMax.Text, out float max))
                {
                    tbMax.Text = alert.MaxTemperature.ToString();
                    return;
                }
                alert.MaxTemperature = max;
                // An inverted range sets the edited limit, field and value, to the other one and
                // alerts are not rebuilt.
                if(min > max)
                {
                    if(sender == tbMin)
                    {
                        tbMin.Text = tbMax.Text;
                        alert.MinTemperature = max;
                    }
                    else
                    {
                        tbMax.Text = tbMin.Text;
                        alert.MaxTemperature = min;
                    }
                }
                else
                {
                    if(alert != null)
                        (alert.Beacon as BrinolorBeacon_v0_VM).RecreateAlerts(alert);
                }
            }
        }

        /// <summary>
        /// True while the bound alert's values are being copied into the fields.
        /// </summary>
        public bool BlockNotify { get; private set; }
    }
}
