/*
 * Popup page showing an alert's details. The constructor fills the graph with a normal curve, and
 * SetVM later stores the alert and makes it the binding source.
 */
using Rg.Plugins.Popup.Pages;
using Brinolor.Scanner.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using OxyPlot.Xamarin.Forms;

namespace Brinolor.Scanner.GUI.Pages
{
    public partial class AlertDetails : PopupPage
    {
        public AlertVM VM { get; private set; }
        public AlertDetails()
        {
            InitializeComponent();

            Graph.Model = Normaldistribution();
        }

        private PlotView Graph;

        /// <summary>
        /// The standard normal density over -4..4; shown before any alert is set.
        /// </summary>
        private OxyPlot.PlotModel Normaldistribution()
        {
            var model = new OxyPlot.PlotModel();
            // Sampled every 0.1 from -4 to 4; the peak at x = 0 is 1/√(2π) ≈ 0.399.
            model.Series.Add(new OxyPlot.Series.FunctionSeries(x => System.Math.Exp(-x * x / 2) / System.Math.Sqrt(2 * System.Math.PI), -4, 4, 0.1));
            return model;
        }

        public void SetVM(AlertVM t_VM)
        {
            // VM and BindingContext always hold the same object, so the page's bindings read the
            // stored alert.
            BindingContext = VM = t_VM;
        }
    }
}
