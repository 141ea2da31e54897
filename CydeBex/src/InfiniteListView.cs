/*
 * A ListView with element recycling that runs LoadMoreCommand, with a null parameter, when the
 * last item of its ItemsSource appears on screen. This works only when ItemsSource is an IList;
 * any other source never triggers it.
 */
using System.Collections;
using System.Windows.Input;
using Xamarin.Forms;

namespace CydeBex
{
    public class InfiniteListView : ListView
    {
        public static readonly BindableProperty LoadMoreCommandProperty = BindableProperty.Create(
            nameof(LoadMoreCommand), typeof(ICommand), typeof(InfiniteListView),
            defaultValue: default(ICommand), defaultBindingMode: BindingMode.OneWay);

        public InfiniteListView()
            : base(ListViewCachingStrategy.RecycleElement)
        {
            this.ItemAppearing += this.InfiniteListView_ItemAppearing;
        }

        public ICommand LoadMoreCommand
        {
            get => (ICommand)this.GetValue(LoadMoreCommandProperty);
            set => this.SetValue(LoadMoreCommandProperty, value);
        }

        void InfiniteListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (!(this.ItemsSource is IList items) || items.Count <= 0)
                return;
            // On object, == compares references, so the item must be the same instance as the
            // list's last entry. This fires again each time that item reappears, and only
            // CanExecute stops repeated loads.
            if (e.Item == items[items.Count - 1] && this.LoadMoreCommand != null && this.LoadMoreCommand.CanExecute(null))
                this.LoadMoreCommand.Execute(null);
        }
    }
}
