/*
 * Builds the popup in code: data-bound image, title, period, start/end and statistic labels, plus
 * a chart stored in Graph.
 */
using FFImageLoading.Forms;
using OxyPlot.Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Brinolor.Scanner.GUI.Pages
{
    public partial class AlertDetails : Rg.Plugins.Popup.Pages.PopupPage
    {
        /// <summary>
        /// The application resources must contain the cTimeSpanToElegant converter for the period
        /// label binding.
        /// </summary>
        private void InitializeComponent()
        {
            Padding = new Thickness(10);
            CloseWhenBackgroundIsClicked = true;
            HasSystemPadding = true;

            var frame = new Frame
            {
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            frame.SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");

            var outerGrid = new Grid();
            outerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            outerGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            var detailsGrid = new Grid();
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            detailsGrid.ColumnDefinitions.Add(new ColumnDefinition());

            var image = new CachedImage
            {
                HeightRequest = 50,
                WidthRequest = 50,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRowSpan(image, 2);
            image.SetBinding(CachedImage.SourceProperty, new Binding("Img"));
            detailsGrid.Children.Add(image);

            var titleLabel = new Label { FontAttributes = FontAttributes.Bold };
            Grid.SetColumn(titleLabel, 2);
            Grid.SetColumnSpan(titleLabel, 2);
            titleLabel.SetBinding(Label.TextProperty, new Binding("Title"));
            detailsGrid.Children.Add(titleLabel);

            var periodLabel = new Label();
            Grid.SetRow(periodLabel, 1);
            Grid.SetColumn(periodLabel, 2);
            Grid.SetColumnSpan(periodLabel, 2);
            var periodConverter = (IValueConverter)Application.Current.Resources["cTimeSpanToElegant"];
            periodLabel.SetBinding(Label.TextProperty, new Binding("Period", converter: periodConverter));
            detailsGrid.Children.Add(periodLabel);

            var startLabel = new Label { VerticalOptions = LayoutOptions.Center };
            Grid.SetRow(startLabel, 2);
            Grid.SetColumn(startLabel, 0);
            startLabel.SetBinding(Label.TextProperty, new Binding("Start", stringFormat: "Start : {0}"));
            detailsGrid.Children.Add(startLabel);

            var endLabel = new Label { VerticalOptions = LayoutOptions.Center };
            Grid.SetRow(endLabel, 3);
            Grid.SetColumn(endLabel, 0);
            endLabel.SetBinding(Label.TextProperty, new Binding("End", stringFormat: "End : {0}"));
            detailsGrid.Children.Add(endLabel);

            var smallFontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            var minLabel = new Label
            {
                FontSize = smallFontSize,
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(minLabel, 2);
            Grid.SetColumn(minLabel, 1);
            minLabel.SetBinding(Label.TextProperty, new Binding("Min", stringFormat: "Min : {0:0.00}"));
            detailsGrid.Children.Add(minLabel);

            var maxLabel = new Label
            {
                FontSize = smallFontSize,
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(maxLabel, 3);
            Grid.SetColumn(maxLabel, 1);
            maxLabel.SetBinding(Label.TextProperty, new Binding("Max", stringFormat: "Max : {0:0.00}"));
            detailsGrid.Children.Add(maxLabel);

            var avgLabel = new Label
            {
                FontSize = smallFontSize,
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(avgLabel, 2);
            Grid.SetColumn(avgLabel, 2);
            avgLabel.SetBinding(Label.TextProperty, new Binding("Avg", stringFormat: "Avg : {0:0.00}"));
            detailsGrid.Children.Add(avgLabel);

            var medianLabel = new Label
            {
                FontSize = smallFontSize,
                LineBreakMode = LineBreakMode.NoWrap,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(medianLabel, 3);
            Grid.SetColumn(medianLabel, 2);
            medianLabel.SetBinding(Label.TextProperty, new Binding("Median", stringFormat: "Med : {0:0.00}"));
            detailsGrid.Children.Add(medianLabel);

            var plotView = new PlotView
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 200,
                WidthRequest = 200,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetRow(plotView, 4);
            Grid.SetColumn(plotView, 0);
            Grid.SetColumnSpan(plotView, 3);
            Graph = plotView;
            detailsGrid.Children.Add(plotView);

            outerGrid.Children.Add(detailsGrid);
            frame.Content = outerGrid;
            Content = frame;
        }
    }
}
