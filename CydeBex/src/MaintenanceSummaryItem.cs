using Xamarin.Forms;

namespace CydeBex
{
    /// <summary>
    /// One row of the Summary page's Maintenance list: name, count or average, and when it was
    /// last done, laid out by SummaryPage's item template.
    /// </summary>
    public class MaintenanceSummaryItem : ContentView
    {
        public static readonly BindableProperty MaintenanceItemProperty =
            BindableProperty.Create(nameof(MaintenanceItem), typeof(SummaryViewModel.ItemSummary), typeof(MaintenanceSummaryItem), null,
                propertyChanged: (bindable, oldValue, newValue) => ((MaintenanceSummaryItem)bindable).Content.BindingContext = newValue);

        public MaintenanceSummaryItem()
        {
            Content = (View)SummaryPage.CreateSummaryItemTemplate().CreateContent();
        }

        public SummaryViewModel.ItemSummary MaintenanceItem
        {
            get => (SummaryViewModel.ItemSummary)GetValue(MaintenanceItemProperty);
            set => SetValue(MaintenanceItemProperty, value);
        }
    }
}
