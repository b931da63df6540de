// Stand-in for XFExtensions' SimpleList: a StackLayout with one ItemTemplate child per ItemsSource item.
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace XFExtensions.Controls.Abstractions
{
    public class SimpleList : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SimpleList), null,
                propertyChanged: (b, o, n) => ((SimpleList)b).OnItemsSourceChanged((IEnumerable)o, (IEnumerable)n));

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(SimpleList), null,
                propertyChanged: (b, o, n) => ((SimpleList)b).Rebuild());

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        void OnItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            var oldNotify = oldSource as INotifyCollectionChanged;
            if (oldNotify != null)
                oldNotify.CollectionChanged -= OnCollectionChanged;
            var newNotify = newSource as INotifyCollectionChanged;
            if (newNotify != null)
                newNotify.CollectionChanged += OnCollectionChanged;
            Rebuild();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        void Rebuild()
        {
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;
            foreach (var item in ItemsSource)
            {
                var view = (View)ItemTemplate.CreateContent();
                view.BindingContext = item;
                Children.Add(view);
            }
        }
    }
}
