/*
 * Lists a beacon's alerts with a tab badge count and plots one chosen sensor's readings on an
 * OxyPlot chart, with alert annotations. SetVM binds the view model and hooks beacon and
 * alert-collection events. Those events, theme changes and the sensor picker feed into
 * RecreateGraph, RecreateAlerts and RecreateBadge. While the page is inactive, redraws are skipped
 * and flagged in NeedRefreshData and NeedRefreshAlerts, so Active(true) can replay them. The chart
 * grid moves between the page and a full-screen popup, and a loop toggle keeps requesting
 * downloads whenever the connection stack empties.
 */
using OxyPlot;
using OxyPlot.Xamarin.Forms;
using Plugin.Badge.Abstractions;
using Brinolor.BeaconsLib;
using Brinolor.BeaconsLib.Alerts;
using static Brinolor.BeaconsLib.Beacons.BrinolorBeacon_v0;
using Brinolor.BeaconsLib.Models.ViewModels;
using Brinolor.BeaconsLib.NativeInterfaces;
using Brinolor.BeaconsLib.Sensors;
using Brinolor.Common.GUI.Controls;
using Brinolor.Scanner.Database;
using Brinolor.Scanner.Models;
using Brinolor.Scanner.Models.Pages;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static OxyPlot.Axes.DateTimeAxis;
using Color = Xamarin.Forms.Color;
using OxyColor = OxyPlot.OxyColor;
using Rg.Plugins.Popup.Extensions;
using System.Collections.Specialized;

namespace Brinolor.Scanner.GUI.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AlertsPage : ContentPage, IDisposable, IActivatePage
	{
		public AlertsPageVM VM { get; private set; }
		public bool Disappeared { get; private set; }
		/// <summary>
		/// Set when an alert redraw is requested and cleared only after the chart is invalidated,
		/// so a redraw skipped while hidden is redone on activation.
		/// </summary>
		public bool NeedRefreshAlerts { get; private set; }
		/// <summary>
		/// Shared bottom time axis, created once in CreatePlotModel and kept across rebuilds, while
		/// the per-sensor axes are removed and re-added.
		/// </summary>
		OxyPlot.Axes.DateTimeAxis DataAxis;
		BrinolorBeaconsManager mManager = null;
		public object LastSelectedItem { get; private set; }
		public AlertsPageGrap_Popup GraphPopup { get; private set; }
		public bool NeedRefreshData { get; private set; }
		/// <summary>
		/// Zoom held back until the next completed RecreateGraphData, for when selecting an alert
		/// first requires switching sensors and rebuilding.
		/// </summary>
		System.Action EndReloadAction;

		public AlertsPage()
		{
			InitializeComponent();

			App.evCurrentThemeChanged += App_evCurrentThemeChanged;

			mManager = App.BrinolorBeaconsManager;

			Graph.Model = CreatePlotModel();


			GraphPopup = new AlertsPageGrap_Popup();

			// A Xamarin.Forms view can have only one parent, so grGraph is removed from grRoot
			// before becoming the popup's content.
			GraphPopup.evAppearing += async (x, y) =>
			{
				btGraphFullScreen.IsVisible = false;
				btGraphMiniScreen.IsVisible = true;

				GraphPopup.OnIndicator = true;
				await Task.Delay(500);

				grRoot.Children.Remove(grGraph);
				GraphPopup.RootContent.Content = grGraph;


				grGraph.VerticalOptions = LayoutOptions.Fill;
				grGraph.HorizontalOptions = LayoutOptions.Fill;


				GraphPopup.OnIndicator = false;
			};
			// Reverses the move: the graph is detached from the popup, and after 200 ms it is
			// re-added to grRoot, with the loading indicator shown in between.
			GraphPopup.evDisappearing += async (x, y) =>
			{
				this.VM.IsLoading = true;
				btGraphFullScreen.IsVisible = true;
				btGraphMiniScreen.IsVisible = false;

				GraphPopup.RootContent.Content = null;
				await Task.Delay(200);
				grRoot.Children.Add(grGraph);
				GraphPopup.BindingContext = VM;


				grGraph.VerticalOptions = LayoutOptions.Fill;
				grGraph.HorizontalOptions = LayoutOptions.Fill;

				this.VM.IsLoading = false;
				await Task.Delay(500);
			};
		}

		public AlertsPage(AlertsPageVM t_VM) : this()
		{
			SetVM(t_VM);
		}

		public void SetVM(AlertsPageVM t_VM)
		{
			// Handlers on the previous beacon are removed first, so the replaced view model no
			// longer drives this page.
			if (null != VM)
			{
				VM.Beacon.PropertyChanged -= Beacon_PropertyChanged;
				(VM.Beacon as BrinolorBeacon_v0_VM).Alerts.CollectionChanged -= Alerts_CollectionChanged;
			}

			// Cleared by the delayed callback in RecreateGraph once the graph has been rebuilt.
			t_VM.IsLoading = true;
			this.BindingContext = VM = t_VM;
			GraphPopup.BindingContext = VM;
			RecreateBadge();

			NeedRefreshAlerts = true;

			NeedRefreshData = true;

			try
			{
				// Picker entries follow SensorsWW order, so a picker index doubles as a SensorsWW
				// index in lvAlerts_ItemSelected and RecreateGraphData. A failed cast of Beacon
				// gives null and throws here, and the catch swallows that.
				var sensorNames = (VM.Beacon as BrinolorBeacon_v0_VM).SensorsWW.Select(q => Translation.GetString(q.GetType().Name)).ToList();
				dpSensors.ItemsSource = sensorNames;
				dpSensors.SelectedIndex = sensorNames.Count == 0 ? -1 : 0;
			}
			catch (System.Exception)
			{
			}

			try
			{
				VM.Beacon.PropertyChanged += Beacon_PropertyChanged;
				(VM.Beacon as BrinolorBeacon_v0_VM).Alerts.CollectionChanged += Alerts_CollectionChanged;
			}
			catch (System.Exception)
			{
			}
		}

		public void Dispose()
		{
			App.evCurrentThemeChanged -= App_evCurrentThemeChanged;
			if (null != VM)
			{
				VM.Beacon.PropertyChanged -= Beacon_PropertyChanged;
				(VM.Beacon as BrinolorBeacon_v0_VM).Alerts.CollectionChanged -= Alerts_CollectionChanged;
			}
		}

		protected override void OnAppearing()
		{
			// Subscribed only while visible; these notifications drive the loop-download cycle.
			base.OnAppearing();

			(VM.Beacon as BrinolorBeacon_v0_VM).ConnectionStack.PropertyChanged += ConnectionStack_PropertyChanged;
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			(VM.Beacon as BrinolorBeacon_v0_VM).ConnectionStack.PropertyChanged -= ConnectionStack_PropertyChanged;
		}

		private void lvAlerts_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (null != lvAlerts.SelectedItem)
			{
				var vAlertView = lvAlerts.SelectedItem as AlertVM;

				var vSensor = (VM.Beacon as BrinolorBeacon_v0_VM).SensorsWW[dpSensors.SelectedIndex];

				// Changing the picker index rebuilds the graph, and that rebuild resets the axes,
				// so the zoom is stored in EndReloadAction and applied after the rebuild.
				if (vAlertView.Sensor != vSensor)
				{
					EndReloadAction = () =>
					{
						// Pads the alert by a minute on each side: an alert from 10:00 to 10:05
						// zooms the time axis to 09:59–10:06.
						DataAxis.Zoom(ToDouble(vAlertView.Start.AddMinutes(-1)), ToDouble(vAlertView.End.AddMinutes(1)));
					};

					dpSensors.SelectedIndex = (VM.Beacon as BrinolorBeacon_v0_VM).SensorsWW.ToList().IndexOf(vAlertView.Sensor);
				}
				else
				{
					DataAxis.Zoom(ToDouble(vAlertView.Start.AddMinutes(-1)), ToDouble(vAlertView.End.AddMinutes(1)));
				}
			}
			else
			{
				// Clearing the selection returns the time axis to its full data range.
				DataAxis.Reset();
				lvAlerts.SelectedItem = null;
			}

			Graph.Model.InvalidatePlot(false);
		}

		private void btDownloadData_Clicked(object sender, EventArgs e)
		{
			VM.Beacon.DownloadData();
		}

		private void dpSensors_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				if (dpSensors.SelectedIndex != -1)
				{
					RecreateGraph();
				}
			}
			catch (System.Exception)
			{
				
			}
		}

		private async void btGraphFullScreen_Clicked(object sender, EventArgs e)
		{
			await Navigation.PushPopupAsync(GraphPopup, true);
		}

		private async void btGraphMiniScreen_Clicked(object sender, EventArgs e)
		{
			await Navigation.PopPopupAsync(true);
		}

		private void btGraphReset_Clicked(object sender, EventArgs e)
		{
			Graph.Model.ResetAllAxes();
			Graph.Model.InvalidatePlot(false);
		}

		private void chLoop_Toggled(object sender, ToggledEventArgs e)
		{
			if (e.Value)
			{
				// Starts a download only when none is pending; later cycles come from
				// ConnectionStack_PropertyChanged.
				if ((VM.Beacon as BrinolorBeacon_v0_VM).ConnectionStack.IsEmpty)
				{
					VM.Beacon.DownloadData();
				}
			}
		}

		/// <summary>
		/// Replays refreshes that were skipped while the page was inactive; deactivation only sets
		/// Disappeared, which the redraw methods check.
		/// </summary>
		public void Active(bool active)
		{
			if (active == true)
			{
				Disappeared = false;

				if (NeedRefreshData)
				{
					RecreateGraph();
				}

				if (NeedRefreshAlerts)
				{
					RecreateBadge();
					RecreateAlerts();
				}
			}
			else
			{
				Disappeared = true;
			}
		}

		void Alerts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			RecreateBadge();
			RecreateAlerts();
		}

		void ConnectionStack_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Once the stack reports IsEmpty, the page waits the beacon's PeriodicTask plus 100 ms
			// (5 s gives 5100 ms), then downloads again if the loop is still on and the stack is
			// still empty. The continuation runs on the main-thread context, so reading chLoop is
			// done on the UI thread.
			if ((e.PropertyName == "IsEmpty") && (null != VM.Beacon.BeaconSetting))
			{
				Device.BeginInvokeOnMainThread(() =>
				{
					Task.Delay((int)((VM.Beacon.BeaconSetting as CBeaconSetting).PeriodicTask.TotalMilliseconds + 100)).ContinueWith(_ =>
					{
						if (chLoop.IsToggled && (VM.Beacon as BrinolorBeacon_v0_VM).ConnectionStack.IsEmpty)
						{
							VM.Beacon.DownloadData();
						}
					}, TaskScheduler.FromCurrentSynchronizationContext());
				});
			}
		}

		void App_evCurrentThemeChanged(object sender, EventArgs e)
		{
			// Null arguments reuse the picker handler to rebuild the graph with the new theme.
			dpSensors_SelectedIndexChanged(null, null);
			UpdatePlotColours();
		}

		void Beacon_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == nameof(BrinolorBeacon_v0_VM.Alerts))
			{
				dpSensors_SelectedIndexChanged(null, null);
			}
			
			if (e.PropertyName == "Readings")
			{
				RecreateGraph();
			}
		}

		void RecreateBadge()
		{
			TabBadge.SetBadgeColor(this, Color.FromHex("#38425C"));
			TabBadge.SetBadgeText(this, (VM.Beacon as BrinolorBeacon_v0_VM).Alerts.Count.ToString());
		}

		void RecreateGraph()
		{
			// The rebuild always waits a fixed 2000 ms; each call queues its own rebuild, so calls
			// close together rebuild more than once.
			Device.BeginInvokeOnMainThread(() =>
			{
				VM.IsLoading = true;
			});

			Task.Delay(2000).ContinueWith(t => {
				Device.BeginInvokeOnMainThread(() =>
				{
					RecreateGraphData();
					VM.IsLoading = false;
				});
			});
		}

		void RecreateAlerts()
		{
			NeedRefreshAlerts = true;
			// Returns with the flag still set, so Active(true) redraws later.
			if (Disappeared)
			{
				return;
			}
			Device.BeginInvokeOnMainThread(() =>
			{
				Graph.Model.Annotations.Clear();

				foreach (var vScriptCalculator in (VM.Beacon as BrinolorBeacon_v0_VM).AlertsScripts)
				{
					GraphGenerator.UpdateAlerts(Graph.Model, vScriptCalculator);
				}
				try
				{
					// Checked again because the page may have become inactive between queuing and
					// running.
					if (Disappeared)
					{
						return;
					}

					Graph.Model.InvalidatePlot(true);
					NeedRefreshAlerts = false;
				}
				catch (System.Exception)
				{

				}
			});
		}

		PlotModel CreatePlotModel()
		{
			PlotModel model = new PlotModel()
			{
				Padding = new OxyThickness(2),
				AxisTierDistance = 5,
				PlotAreaBorderThickness = new OxyThickness(0),
				PlotAreaBorderColor = OxyPlot.OxyColors.Transparent,
				IsLegendVisible = false,
			};

			this.DataAxis = new OxyPlot.Axes.DateTimeAxis()
			{
				Position = OxyPlot.Axes.AxisPosition.Bottom,
				MinimumPadding = 0.1f,
				MaximumPadding = 0.1f,
				AxislineColor = OxyColors.Transparent,
				MinorGridlineStyle = LineStyle.None,
				MajorGridlineStyle = LineStyle.None,
				IntervalLength = 20,
				Angle = 90,
				TimeZone = System.TimeZoneInfo.Local
			};

			model.Axes.Add(DataAxis);

			return model;
		}

		void UpdatePlotColours()
		{
			// Theme colours are Xamarin.Forms resources, converted to hex strings and parsed into
			// OxyColor values.
			OxyColor axisText = OxyColor.Parse(((Color)Application.Current.Resources["GraphAxis_TextColor"]).ToHex());
			OxyColor extraGridline = OxyColor.Parse(((Color)Application.Current.Resources["GraphDateTimeAxis_ExtraGridlineColor"]).ToHex());

			DataAxis.TextColor = axisText;
			DataAxis.MinorTicklineColor = axisText;
			DataAxis.TicklineColor = axisText;
			DataAxis.ExtraGridlineColor = extraGridline;

			if (!Disappeared)
			{
				if (null != VM)
				{
					RecreateGraph();
				}
			}
		}

		void RecreateGraphData()
		{
			NeedRefreshData = true;
			if (Disappeared)
			{
				return;
			}

			var model = this.Graph.Model;

			// Every axis except DataAxis belongs to the previously shown sensor.
			var dataAxises = model.Axes.Where(q => q != DataAxis).ToArray();
			var dataAxis = this.DataAxis;

			foreach (var axis in dataAxises)
			{
				model.Axes.Remove(axis);
			}

			model.Series.Clear();
			model.Annotations.Clear();

			// With one sensor, its axis spans 0 to 0.95 of the vertical plot area.
			float axisPosition = 0;
			float separation = 1f;

			// Leaves the chart empty and NeedRefreshData still set.
			if (dpSensors.SelectedIndex == -1)
			{
				return;
			}

			var vSensor = (VM.Beacon as BrinolorBeacon_v0_VM).SensorsWW[dpSensors.SelectedIndex];

			{
				var axis = GraphGenerator.GetAxis(vSensor);
				var series = GraphGenerator.GetSeries(vSensor);

				axis.StartPosition = axisPosition;
				axis.EndPosition = axisPosition + separation - 0.05f;

				GraphGenerator.CenterSeries(series, axis);
				model.Axes.Add(axis);
				model.Series.Add(series);

				axisPosition += separation;
			}

			// X values are time-axis doubles measured in days. No points gives a 0 to 1 range. One
			// point gives ±0.1 day, about 2.4 hours each side. Otherwise the range runs from the
			// earliest to the latest point.
			var allPoints = (model.Series.SelectMany(q => (q as OxyPlot.Series.LineSeries).Points)).Select(q => q.X).ToArray();

			if (allPoints.Length == 0)
			{
				dataAxis.Minimum = 0;
				dataAxis.Maximum = 1;
			}
			else if (allPoints.Length == 1)
			{
				dataAxis.Minimum = allPoints[0] - 0.1f;
				dataAxis.Maximum = allPoints[0] + 0.1f;
			}
			else
			{
				var min = allPoints.Min();
				var max = allPoints.Max();

				dataAxis.Minimum = min;
				dataAxis.Maximum = max;
			}

			foreach (var vScriptCalculator in (VM.Beacon as BrinolorBeacon_v0_VM).AlertsScripts)
			{
				GraphGenerator.UpdateAlerts(model, vScriptCalculator);
			}

			if (Disappeared)
			{
				return;
			}

			try
			{
				// The reset discards any user zoom so the new minimum and maximum take effect, and
				// EndReloadAction runs after it so the reset does not undo its zoom.
				model.InvalidatePlot(true);
				model.ResetAllAxes();

				EndReloadAction?.Invoke();
				EndReloadAction = null;

				// Cleared only when redrawing succeeded; a throw leaves the rebuild pending.
				NeedRefreshData = false;
			}
			catch
			{

			}
		}
	}
}
