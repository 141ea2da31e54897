/*
 * Shows a summary for a date range picked either with two date pickers or with a row of preset
 * buttons. A preset works out a from/to pair, writes it into the pickers through UpdateDateRange,
 * has the view model refresh on a background task and then highlights its button. Picking a date
 * by hand clears the highlight and refreshes. The two FromButton flags let each picker's change
 * event skip the refresh a preset has already started, and completedInitialLoad stops those events
 * from acting until the first preset has run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace CydeBex
{
    public partial class SummaryPage : ContentPage
    {
        private SummaryViewModel viewModel;

        /// <summary>
        /// DeselectButtons resets only the buttons in this list, so a preset button left out of it
        /// would keep its highlight.
        /// </summary>
        private List<Button> buttons = new List<Button>();
        private bool completedInitialLoad = false;

        /// <summary>
        /// Set by UpdateDateRange when a preset changes the From picker, and cleared by the next
        /// From_DateSelected, which then skips its own refresh.
        /// </summary>
        private bool fromFromButton = false;
        private bool toFromButton = false;

        public SummaryPage ()
		{
			InitializeComponent();
            // The expense rows come from CreateExpenseTemplate: name and total.
            BindableLayout.SetItemTemplate(expensesLayout, CreateExpenseTemplate());
            viewModel = new SummaryViewModel();
			BindingContext = viewModel;
            // Built after InitializeComponent, because the named buttons exist only once the XAML
            // has loaded.
            buttons = new List<Button> { buttonThisMonth, buttonLastMonth, buttonThisMonthLastYear, buttonThisYear, buttonLastYear, buttonLastSeason };
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();
            slButtons.ForceLayout();
            // The first preset is applied once; a page that appears again keeps the user's range.
            if (completedInitialLoad)
            {
                return;
            }
            // Only the first appearance picks a default: last season if the view model has one,
            // otherwise the previous calendar year.
            if (viewModel.HasLastSeason)
            {
                await LastSeason();
            }
            else
            {
                await LastYear();
            }
            completedInitialLoad = true;
            // While loading, the DateSelected handlers returned before reaching their flags, so
            // any flag still set is cleared here. Otherwise the user's first manual date change
            // would be swallowed.
            fromFromButton = toFromButton = false;
        }

        private async void From_DateSelected(object sender, DateChangedEventArgs e)
        {
            if (!completedInitialLoad)
            {
                return;
            }

            // The flag covers exactly one event; it is reset here so the next manual change
            // refreshes normally.
            if (fromFromButton)
            {
                fromFromButton = false;
                return;
            }

            DeselectButtons();
            await viewModel.Refresh();
        }

        private async void To_DateSelected(object sender, DateChangedEventArgs e)
        {
            if (!completedInitialLoad)
            {
                return;
            }

            if (toFromButton)
            {
                toFromButton = false;
                return;
            }

            DeselectButtons();
            await viewModel.Refresh();
        }

        private async void buttonLastYear_Clicked(object sender, EventArgs e)
        {
            await LastYear();
        }

        private async void buttonThisYear_Clicked(object sender, EventArgs e)
        {
            var year = DateTime.Now.Year;

            await UpdateDateRange(new DateTime(year, 1, 1), new DateTime(year, 12, 31, 23, 59, 59, 999));
            if (sender is Button senderButton)
            {
                SelectButton(senderButton);
            }
        }

        private async void buttonLastMonth_Clicked(object sender, EventArgs e)
        {
            var year = DateTime.Now.Year;
            // In January this gives month 0, which wraps to December of the previous year,
            // covering the 1st to the 31st.
            var month = DateTime.Now.Month - 1;
            if (month < 1)
            {
                year--;
                month = 12;
            }

            var lastDateOfMonth = DateTime.DaysInMonth(year, month);
            // The end is 23:59:59.999, so everything on the last day of the month falls inside the
            // range.
            await UpdateDateRange(new DateTime(year, month, 1), new DateTime(year, month, lastDateOfMonth, 23, 59, 59, 999));
            if (sender is Button senderButton)
            {
                SelectButton(senderButton);
            }
        }

        private async void buttonThisMonth_Clicked(object sender, EventArgs e)
        {
            var year = DateTime.Now.Year;
            var month = DateTime.Now.Month;

            var lastDateOfMonth = DateTime.DaysInMonth(year, month);
            await UpdateDateRange(new DateTime(year, month, 1), new DateTime(year, month, lastDateOfMonth, 23, 59, 59, 999));
            if (sender is Button senderButton)
            {
                SelectButton(senderButton);
            }
        }

        private async void buttonThisMonthLastYear_Clicked(object sender, EventArgs e)
        {
            var year = DateTime.Now.Year - 1;
            var month = DateTime.Now.Month;

            // Days are counted for last year's month. For February this can differ from the
            // current year's count, and using last year's value keeps the end date valid.
            var lastDateOfMonth = DateTime.DaysInMonth(year, month);
            await UpdateDateRange(new DateTime(year, month, 1), new DateTime(year, month, lastDateOfMonth, 23, 59, 59, 999));
            if (sender is Button senderButton)
            {
                SelectButton(senderButton);
            }
        }

        private async void buttonLastSeason_Clicked(object sender, EventArgs e)
        {
            await LastSeason();
        }

        private async Task LastSeason()
        {
            var dates = viewModel.LastSeasonFromTo;
            // If either end is missing, the pickers and the data stay as they were, but the Last
            // Season button is still highlighted.
            if (dates.Item1.HasValue && dates.Item2.HasValue)
            {
                await UpdateDateRange(dates.Item1.Value, dates.Item2.Value);
            }

            SelectButton(buttonLastSeason);
        }

        private async Task LastYear()
        {
            var lastYear = DateTime.Now.Year - 1;
            await UpdateDateRange(new DateTime(lastYear, 1, 1), new DateTime(lastYear, 12, 31, 23, 59, 59, 999));
            SelectButton(buttonLastYear);
        }

        /// <summary>
        /// Both pickers are set on the calling thread before the refresh starts. The refresh itself
        /// runs through Task.Run. A picker whose date does not change raises no event, so its flag
        /// is set only when the date changes.
        /// </summary>
        private Task UpdateDateRange(DateTime from, DateTime to)
        {
            // Only the date parts are compared, because the pickers hold dates, not times.
            fromFromButton = datePickerFrom.Date != from.Date;
            toFromButton = datePickerTo.Date != to.Date;
            datePickerFrom.Date = from;
            datePickerTo.Date = to;

            // The refresh runs off the calling thread. Callers await it, so a preset's button is
            // highlighted only after the refresh has finished.
            return Task.Run(async () => {
                await this.viewModel.Refresh();
            });
        }

        private void SelectButton(Button button)
        {
            DeselectButtons();
            // The selected button gets border 2 and bold text; DeselectButtons has just set every
            // button back to border 1 and normal text.
            button.BorderWidth = 2;
            button.FontAttributes = FontAttributes.Bold;
        }

        private void DeselectButtons()
        {
            foreach (var button in buttons)
            {
                button.FontAttributes = FontAttributes.None;
                button.BorderWidth = 1;
            }
        }

    }
}
