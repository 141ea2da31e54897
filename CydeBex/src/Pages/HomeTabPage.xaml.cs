using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CydeBex.ViewModels;
using Rg.Plugins.Popup.Services;

namespace CydeBex.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomeTabPage : ContentPage
	{
        OverviewPage overviewPage;
        TimelinePage timelinePage;
        HomeTabViewModel viewModel;

        public HomeTabPage ()
		{
            InitializeComponent();
            overviewPage = new OverviewPage();
            timelinePage = new TimelinePage();
            // Only the Content views of the two pages are placed in the tabs, so the page objects
            // are never shown themselves and are kept in fields.
            tabOverview.Content = overviewPage.Content;
            tabTimeline.Content = timelinePage.Content;
            viewModel = new HomeTabViewModel();
            BindingContext = viewModel;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Only the overview page is notified when this page appears; the timeline page gets no
            // call here.
            overviewPage.InvokeAppearing();
        }

        private async void ImageButton_Clicked(object sender, EventArgs e)
        {
          // Each tap opens a new AddLogPage instance as a popup.
          await  PopupNavigation.Instance.PushAsync(new AddLogPage());
        }
    }
}
