/*
 * Binds a humidity alert to its edit fields. On binding, it fills the minimum-period entry and
 * picks minutes or seconds. When the user finishes the period or leaves a humidity limit, it
 * parses the text back into the alert and asks the beacon view model to rebuild that alert.
 * BlockNotify stays raised while binding, so the handlers ignore events caused by filling the
 * fields.
 */
using System;
using Brinolor.BeaconsLib.Alerts;
using Brinolor.BeaconsLib.Models.ViewModels;
using Xamarin.Forms;

namespace Brinolor.Scanner.GUI.DataTemplates.Alerts
{
    public partial class HumidityScriptAlert_DataTemplate : ContentView
    {
        public EventHandler evChanged;
        public HumidityScriptAlert_DataTemplate()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            BlockNotify = true;
            base.OnBindingContextChanged();
            var alert = BindingContext as HumidityScriptAlert;

            // For any other binding context this return leaves BlockNotify raised, so both
            // handlers keep ignoring input.
            if (null == alert) return;
            var min = alert.MinPeriod;
            // Minutes is only the minutes component: 90 s shows as 1.5 in minutes, 45 s as 45 in
            // seconds, and exactly one hour as 3600 in seconds.
            if (min.Minutes > 0)
            {
                tbMinPeriod.Text = min.TotalMinutes.ToString();
                pMinPeriodRange.SelectedIndex = 0;
            }
            else
            {
                tbMinPeriod.Text = min.TotalSeconds.ToString();
                pMinPeriodRange.SelectedIndex = 1;
            }
            BlockNotify = false;
        }

        private void tbMinPeriod_Completed(object sender, EventArgs e)
        {
            if (BlockNotify) return; // ztlumeni 2x zakmitu
            float period;
            // Text that does not parse becomes a zero period.
            if (!float.TryParse(tbMinPeriod.Text, out period)) period = 0f;
            var alert = BindingContext as HumidityScriptAlert;
            // Picker index 0 means minutes and any other index means seconds, matching the choice
            // made on binding.
            alert.MinPeriod = pMinPeriodRange.SelectedIndex == 0 ? TimeSpan.FromMinutes(period) : TimeSpan.FromSeconds(period);
            (alert.Beacon as BrinolorBeacon_v0_VM).RecreateAlerts(alert);
        }

        private void Range_Unfocused(object sender, FocusEventArgs e)
        {
            if (BlockNotify) return; // ztlumeni 2x zakmitu 

            var alert = BindingContext as HumidityScriptAlert;

            // An emptied field copies the other limit, giving a zero-width range, without touching
            // the alert.
            if (string.IsNullOrEmpty((sender as Entry).Text))
            {
                if (sender == tbMin) tbMin.Text = tbMax.Text;
                else tbMax.Text = tbMin.Text;
            }
            else
            {
                var min = 0f;
                var max = 0f;
                // A failed parse restores that field from the alert and stops; a valid minimum is
                // already stored before the maximum is checked.
                if (!float.TryParse(tbMin.Text, out min))
                {
                    tbMin.Text = alert.MinHumidity.ToString();
                    return;
                }
                alert.MinHumidity = min;
                if (!float.TryParse(tbMax.Text, out max))
                {
                    tbMax.Text = alert.MaxHumidity.ToString();
                    return;
                }
                alert.MaxHumidity = max;

                // A reversed range sets the edited limit, field and value, to the other one and
                // skips the rebuild.
                if (min > max)
                {
                    // Example: entering 70 as minimum with maximum 60 puts both the field and the
                    // alert minimum back to 60.
                    if (sender == tbMin) { tbMin.Text = tbMax.Text; alert.MinHumidity = max; }
                    else { tbMax.Text = tbMin.Text; alert.MaxHumidity = min; }
                }else if (alert != null) (alert.Beacon as BrinolorBeacon_v0_VM).RecreateAlerts(alert);
            }
        }
        public bool BlockNotify { get; private set; }
    }
}
