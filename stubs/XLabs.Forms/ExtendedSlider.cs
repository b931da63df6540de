// Stand-in for XLabs.Forms' ExtendedSlider: a Slider whose value snaps to StepValue.
using System;
using Xamarin.Forms;

namespace XLabs.Forms.Controls
{
    public class ExtendedSlider : Slider
    {
        public static readonly BindableProperty StepValueProperty =
            BindableProperty.Create(nameof(StepValue), typeof(double), typeof(ExtendedSlider), 0.0);

        public ExtendedSlider()
        {
            ValueChanged += (sender, e) =>
            {
                if (StepValue > 0)
                    Value = Math.Round(e.NewValue / StepValue) * StepValue;
            };
        }

        public double StepValue
        {
            get { return (double)GetValue(StepValueProperty); }
            set { SetValue(StepValueProperty, value); }
        }
    }
}
