/*
 * Lets the user edit a TimeSpan as a number plus a unit picker, where index 0 means minutes and
 * index 1 means seconds. Duration is bindable two-way. Binding changes rewrite the text and picker
 * while BlockNotify is set, and completing the entry parses the text back into Duration.
 */
using System;

using Xamarin.Forms;

namespace Brinolor.Common.GUI.Controls
{
    public partial class SimpleDuration : ContentView
    {
        public SimpleDuration()
        {
            InitializeComponent();

        }

        static void OnDurationPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var duration = (TimeSpan)newValue;
            var sd = bindable as SimpleDuration;
            sd.BlockNotify = true;

            // Minutes is only the minute component. So 90 seconds shows as 1.5 in minutes, but
            // exactly one hour shows as 3600 in seconds.
            if (duration.Minutes > 0)
            {
                sd.tbValue.Text = duration.TotalMinutes.ToString();
                sd.pRange.SelectedIndex = 0;
            }
            else
            {
                sd.tbValue.Text = duration.TotalSeconds.ToString();
                sd.pRange.SelectedIndex = 1;
            }
            sd.BlockNotify = false;
        }
        public static readonly BindableProperty DurationProperty =
            BindableProperty.Create(nameof(Duration), typeof(TimeSpan), typeof(SimpleDuration), TimeSpan.Zero, BindingMode.TwoWay, propertyChanged: OnDurationPropertyChanged);

        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        private void tbValue_Completed(object sender, EventArgs e)
        {
            if (BlockNotify) return;
            var amount = 0f;
            // Text that cannot be parsed becomes a zero duration.
            if (!float.TryParse(tbValue.Text, out amount))
            {
                amount = 0;
            }

            // If the value changes, OnDurationPropertyChanged runs and reformats the entry. For
            // example, typing 90 with seconds selected redisplays as 1.5 minutes.
            Duration = pRange.SelectedIndex == 0 ? TimeSpan.FromMinutes(amount) : TimeSpan.FromSeconds(amount);
        }

        private bool BlockNotify;
    }
}
