// Stand-in for Xamarin.Forms.TabView's TabView: a layout with a strip of TabViewItem headers
// (one equal column each, a bar in TabIndicatorColor under the selected one) and, beside it,
// the selected item's Content. Tapping a header selects it (SelectedIndex). No animations:
// IsTabTransitionEnabled is only stored.
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;

namespace Xamarin.Forms.TabView
{
    public enum TabStripPlacement
    {
        Top,
        Bottom
    }

    [ContentProperty(nameof(TabItems))]
    public class TabView : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabView), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((TabView)b).UpdateSelection());

        public static readonly BindableProperty TabStripPlacementProperty =
            BindableProperty.Create(nameof(TabStripPlacement), typeof(TabStripPlacement), typeof(TabView), TabStripPlacement.Top,
                propertyChanged: (b, o, n) => ((TabView)b).UpdateLayout());

        public static readonly BindableProperty TabStripHeightProperty =
            BindableProperty.Create(nameof(TabStripHeight), typeof(double), typeof(TabView), 48.0,
                propertyChanged: (b, o, n) => ((TabView)b).UpdateLayout());

        public static readonly BindableProperty TabStripBackgroundColorProperty =
            BindableProperty.Create(nameof(TabStripBackgroundColor), typeof(Color), typeof(TabView), Color.Default,
                propertyChanged: (b, o, n) => ((TabView)b).strip.BackgroundColor = (Color)n);

        public static readonly BindableProperty TabIndicatorColorProperty =
            BindableProperty.Create(nameof(TabIndicatorColor), typeof(Color), typeof(TabView), Color.Default,
                propertyChanged: (b, o, n) => ((TabView)b).indicator.Color = (Color)n);

        public static readonly BindableProperty TabContentBackgroundColorProperty =
            BindableProperty.Create(nameof(TabContentBackgroundColor), typeof(Color), typeof(TabView), Color.Default,
                propertyChanged: (b, o, n) => ((TabView)b).contentArea.BackgroundColor = (Color)n);

        public static readonly BindableProperty IsTabTransitionEnabledProperty =
            BindableProperty.Create(nameof(IsTabTransitionEnabled), typeof(bool), typeof(TabView), false);

        readonly Grid root = new Grid { RowSpacing = 0 };
        readonly Grid strip = new Grid { ColumnSpacing = 0 };
        readonly BoxView indicator = new BoxView { HeightRequest = 2 };
        readonly ContentView contentArea = new ContentView();

        public TabView()
        {
            TabItems = new ObservableCollection<TabViewItem>();
            TabItems.CollectionChanged += OnTabItemsChanged;

            strip.Children.Add(indicator);
            root.Children.Add(strip);
            root.Children.Add(contentArea);
            Content = root;
            UpdateLayout();
        }

        public ObservableCollection<TabViewItem> TabItems { get; }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public TabStripPlacement TabStripPlacement
        {
            get { return (TabStripPlacement)GetValue(TabStripPlacementProperty); }
            set { SetValue(TabStripPlacementProperty, value); }
        }

        public double TabStripHeight
        {
            get { return (double)GetValue(TabStripHeightProperty); }
            set { SetValue(TabStripHeightProperty, value); }
        }

        public Color TabStripBackgroundColor
        {
            get { return (Color)GetValue(TabStripBackgroundColorProperty); }
            set { SetValue(TabStripBackgroundColorProperty, value); }
        }

        public Color TabIndicatorColor
        {
            get { return (Color)GetValue(TabIndicatorColorProperty); }
            set { SetValue(TabIndicatorColorProperty, value); }
        }

        public Color TabContentBackgroundColor
        {
            get { return (Color)GetValue(TabContentBackgroundColorProperty); }
            set { SetValue(TabContentBackgroundColorProperty, value); }
        }

        public bool IsTabTransitionEnabled
        {
            get { return (bool)GetValue(IsTabTransitionEnabledProperty); }
            set { SetValue(IsTabTransitionEnabledProperty, value); }
        }

        void OnTabItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (TabViewItem item in e.OldItems)
                {
                    item.Tapped -= OnItemTapped;
                    item.PropertyChanged -= OnItemPropertyChanged;
                    strip.Children.Remove(item);
                }
            }
            if (e.NewItems != null)
            {
                foreach (TabViewItem item in e.NewItems)
                {
                    item.Tapped += OnItemTapped;
                    item.PropertyChanged += OnItemPropertyChanged;
                    strip.Children.Add(item);
                }
            }

            strip.ColumnDefinitions.Clear();
            for (var i = 0; i < TabItems.Count; i++)
            {
                strip.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                Grid.SetColumn(TabItems[i], i);
            }
            UpdateSelection();
        }

        void OnItemTapped(object sender, System.EventArgs e)
        {
            var item = (TabViewItem)sender;
            var command = item.TapCommand;
            if (command != null)
            {
                if (command.CanExecute(null))
                {
                    command.Execute(null);
                }
                return;
            }

            SelectedIndex = TabItems.IndexOf(item);
        }

        void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TabViewItem.ContentProperty.PropertyName && ((TabViewItem)sender).IsSelected)
            {
                UpdateSelection();
            }
        }

        /// <summary>
        /// A change of SelectedIndex here only sets each item's IsSelected, swaps the shown content
        /// and moves the indicator bar; no SelectionChanged event is raised, unlike the library's
        /// TabView, which raises one.
        /// </summary>
        void UpdateSelection()
        {
            var index = SelectedIndex;
            for (var i = 0; i < TabItems.Count; i++)
            {
                TabItems[i].IsSelected = i == index;
            }

            var selected = index >= 0 && index < TabItems.Count ? TabItems[index] : null;
            var content = selected?.Content;
            if (content != null && content.Parent != contentArea && content.BindingContext != null)
            {
                // The content is often taken from another page: it keeps that page's binding
                // context instead of inheriting the TabView's once it is hosted here.
                content.BindingContext = content.BindingContext;
            }
            contentArea.Content = content;
            indicator.IsVisible = selected != null;
            if (selected != null)
            {
                Grid.SetColumn(indicator, index);
            }
        }

        void UpdateLayout()
        {
            var bottom = TabStripPlacement == TabStripPlacement.Bottom;
            root.RowDefinitions.Clear();
            root.RowDefinitions.Add(new RowDefinition { Height = bottom ? GridLength.Star : new GridLength(TabStripHeight) });
            root.RowDefinitions.Add(new RowDefinition { Height = bottom ? new GridLength(TabStripHeight) : GridLength.Star });
            Grid.SetRow(strip, bottom ? 1 : 0);
            Grid.SetRow(contentArea, bottom ? 0 : 1);
            indicator.VerticalOptions = bottom ? LayoutOptions.Start : LayoutOptions.End;
        }
    }
}
