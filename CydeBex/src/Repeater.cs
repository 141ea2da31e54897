/*
 * Keeps the layout's children in step with a bound collection by clearing and recreating every
 * child view on any change, instead of applying single adds and removes. Setting either property
 * rebuilds the list. A new ItemsSource that raises collection events is subscribed, and the old
 * one is unsubscribed.
 */
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace CydeBex
{
    /// <summary>
    /// A vertical stack with one view per item of ItemsSource, made from ItemTemplate (a template
    /// that makes a ViewCell gives the cell's view) and bound to its item. The views are rebuilt
    /// whenever the items change.
    /// </summary>
    public class Repeater : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(Repeater), null,
                propertyChanged: OnItemsSourceChanged);

        public static readonly BindableProperty ItemTemplateProperty =
            BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(Repeater), null,
                propertyChanged: (bindable, oldValue, newValue) => ((Repeater)bindable).Populate());

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        static void OnItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var repeater = (Repeater)bindable;
            // Unhooking the old collection stops its later changes from rebuilding this layout.
            if (oldValue is INotifyCollectionChanged oldCollection)
            {
                oldCollection.CollectionChanged -= repeater.ItemsSource_CollectionChanged;
            }
            if (newValue is INotifyCollectionChanged newCollection)
            {
                newCollection.CollectionChanged += repeater.ItemsSource_CollectionChanged;
            }
            repeater.Populate();
        }

        void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Populate();
        }

        void Populate()
        {
            // Clearing comes first, so a null source or template leaves the layout empty.
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
            {
                return;
            }

            foreach (var item in ItemsSource)
            {
                // A selector is asked once per item, so one list can mix templates, for example
                // LogTemplateSelector choosing a different card for each log type.
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var content = template.CreateContent();
                // Content that is neither a View nor a ViewCell holding a view is skipped, so that
                // item gets no child.
                var view = content as View ?? (content as ViewCell)?.View;
                if (view != null)
                {
                    view.BindingContext = item;
                    Children.Add(view);
                }
            }
        }
    }
}
