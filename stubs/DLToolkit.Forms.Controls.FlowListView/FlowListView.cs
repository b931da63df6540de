// Stand-in for DLToolkit's FlowListView: a ListView whose rows are FlowColumnTemplate views over FlowItemsSource.
using System.Collections;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    public class FlowListView : ListView
    {
        /// <summary>
        /// Each item goes straight into ItemsSource, so every row holds one item; the real
        /// FlowListView groups the items into rows of FlowColumnCount columns, a value this stub
        /// never reads.
        /// </summary>
        public static readonly BindableProperty FlowItemsSourceProperty =
            BindableProperty.Create(nameof(FlowItemsSource), typeof(IEnumerable), typeof(FlowListView), null,
                propertyChanged: (b, o, n) => ((FlowListView)b).ItemsSource = (IEnumerable)n);

        public static readonly BindableProperty FlowColumnTemplateProperty =
            BindableProperty.Create(nameof(FlowColumnTemplate), typeof(DataTemplate), typeof(FlowListView), null);

        public static readonly BindableProperty FlowColumnCountProperty =
            BindableProperty.Create(nameof(FlowColumnCount), typeof(int), typeof(FlowListView), 1);

        public static void Init()
        {
        }

        public FlowListView()
        {
            ItemTemplate = new RowTemplateSelector(this);
        }

        public IEnumerable FlowItemsSource
        {
            get { return (IEnumerable)GetValue(FlowItemsSourceProperty); }
            set { SetValue(FlowItemsSourceProperty, value); }
        }

        public DataTemplate FlowColumnTemplate
        {
            get { return (DataTemplate)GetValue(FlowColumnTemplateProperty); }
            set { SetValue(FlowColumnTemplateProperty, value); }
        }

        public int FlowColumnCount
        {
            get { return (int)GetValue(FlowColumnCountProperty); }
            set { SetValue(FlowColumnCountProperty, value); }
        }

        /// <summary>
        /// Wraps the column template chosen for an item (through it when it is a selector) in a
        /// FlowListViewInternalCell, one wrapper per column template.
        /// </summary>
        class RowTemplateSelector : DataTemplateSelector
        {
            readonly FlowListView list;
            readonly Dictionary<DataTemplate, DataTemplate> rows = new Dictionary<DataTemplate, DataTemplate>();

            public RowTemplateSelector(FlowListView list)
            {
                this.list = list;
            }

            protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
            {
                var column = list.FlowColumnTemplate;
                var selector = column as DataTemplateSelector;
                if (selector != null)
                    column = selector.SelectTemplate(item, container);
                DataTemplate row;
                if (!rows.TryGetValue(column, out row))
                {
                    row = new DataTemplate(() => new FlowListViewInternalCell { View = (View)column.CreateContent() });
                    rows[column] = row;
                }
                return row;
            }
        }
    }

    /// <summary>
    /// The cell of each FlowListView row; the app's FlowListViewInternalCellRenderer renders it.
    /// </summary>
    public class FlowListViewInternalCell : ViewCell
    {
    }
}
