/*
 * Builds the timeline page in code: value converters, one template per log type picked by a
 * selector, toolbar commands, a dismissible subscribe tip, and a pull-to-refresh, load-more log
 * list.
 */
using System;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using PoolMath;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    public partial class TimelinePage : ContentPage, IDisposable
    {
        private TimelinePage timelinePage;
        private InfiniteListView listLogs;

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void InitializeComponent()
        {
            timelinePage = this;

            var resources = new ResourceDictionary
            {
                { "MaintenanceLogToStringConverter", new MaintenanceLogToStringConverter() },
                { "TimestampToHumanConverter", new TimestampToHumanConverter() },
                { "TimestampToActualConverter", new TimestampToActualConverter() },
                { "BoolToGridLengthConverter", new BoolToGridLengthConverter() },
                { "ObjectToBoolConverter", new ObjectToBoolConverter() },
                { "NullableDoubleToBgColorConverter", new NullableDoubleToBgColorConverter() },
                { "NullableDoubleToLogViewConverter", new NullableDoubleToLogViewConverter() },
                { "NullableDoubleToGridLengthConverter", new NullableDoubleToGridLengthConverter() },
                { "NullableDoubleToTemperatureConverter", new NullableDoubleToTemperatureConverter() },
                { "NullableIntToPercentConverter", new NullableIntToPercentConverter() },
                { "NullableDoubleToBoolConverter", new NullableDoubleToBoolConverter() },
                { "MaintLogToTimelineVisibilityConverter", new MaintLogToTimelineVisibilityConverter() },
                { "PumpScheduleChangeLogToSegmentsConverter", new PumpScheduleChangeLogToSegmentsConverter() },
                { "PumpScheduleSegmentToStringConverter", new PumpScheduleSegmentToStringConverter() },
            };
            Resources = resources;

            var testLogTemplate = new DataTemplate(LoadTestLogTemplate);
            resources.Add("testLogTemplate", testLogTemplate);

            var noteLogTemplate = LoadNoteLogTemplate();
            resources.Add("noteLogTemplate", noteLogTemplate);

            var pumpScheduleLogTemplate = new DataTemplate(CreatePumpScheduleChangeLogCell);
            resources.Add("pumpScheduleLogTemplate", pumpScheduleLogTemplate);

            var chemicalLogTemplate = LoadChemicalLogTemplate();
            resources.Add("chemicalLogTemplate", chemicalLogTemplate);

            var maintenanceLogTemplate = new DataTemplate(LoadMaintenanceLogTemplate);
            resources.Add("maintenanceLogTemplate", maintenanceLogTemplate);

            var costLogTemplate = CreateCostLogTemplate();
            resources.Add("costLogTemplate", costLogTemplate);

            var logTemplateSelector = new LogTemplateSelector
            {
                TestLogTemplate = testLogTemplate,
                NoteLogTemplate = noteLogTemplate,
                PumpScheduleChangeLogTemplate = pumpScheduleLogTemplate,
                ChemicalLogTemplate = chemicalLogTemplate,
                MaintenanceLogTemplate = maintenanceLogTemplate,
                CostLogTemplate = costLogTemplate
            };
            resources.Add("logTemplateSelector", logTemplateSelector);

            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            SetDynamicResource(BackgroundColorProperty, "ColorPageBackground");
            Padding = new Thickness(0);
            Title = "Timeline";
            IconImageSource = "timeline.png";

            var newLogItem = new ToolbarItem
            {
                Text = "New Log",
                IconImageSource = "add.png",
                Order = ToolbarItemOrder.Primary,
                Priority = 1,
                AutomationId = "buttonAdd"
            };
            newLogItem.SetBinding(MenuItem.CommandProperty, "NewLogCommand");
            ToolbarItems.Add(newLogItem);

            var shareItem = new ToolbarItem
            {
                Text = "Share",
                IconImageSource = "navshare.png",
                Order = ToolbarItemOrder.Primary,
                Priority = 1,
                AutomationId = "buttonShare"
            };
            shareItem.SetBinding(MenuItem.CommandProperty, "ShareCommand");
            ToolbarItems.Add(shareItem);

            var settingsItem = new ToolbarItem
            {
                Text = "Settings",
                IconImageSource = "navsettings.png",
                Order = ToolbarItemOrder.Primary,
                Priority = 1,
                AutomationId = "buttonConfig"
            };
            settingsItem.SetBinding(MenuItem.CommandProperty, "PoolConfigCommand");
            ToolbarItems.Add(settingsItem);

            var mainGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0)
            };
            mainGrid.SetDynamicResource(BackgroundColorProperty, "ColorPageBackground");
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var tipLayout = new StackLayout { VerticalOptions = LayoutOptions.Start };
            Grid.SetRow(tipLayout, 0);
            tipLayout.SetBinding(IsVisibleProperty, "ShowSubscribeTip2");

            var tipGrid = new Grid
            {
                Margin = Device.RuntimePlatform == Device.UWP ? new Thickness(0, 15, 0, 10) : new Thickness(20, 20, 20, 10),
                VerticalOptions = LayoutOptions.FillAndExpand,
                MinimumHeightRequest = 100
            };

            var tipTextLayout = new StackLayout();

            var premiumLabel = new Label
            {
                Text = "Pool Math Premium",
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(premiumLabel, 0);
            premiumLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            var premiumTap = new TapGestureRecognizer();
            premiumTap.SetBinding(TapGestureRecognizer.CommandProperty, "SubscribeCommand");
            premiumLabel.GestureRecognizers.Add(premiumTap);
            tipTextLayout.Children.Add(premiumLabel);

            var subscribeLabel = new Label
            {
                Text = "Subscribe for Unlimited Test Logs",
                FontSize = Device.GetNamedSize(NamedSize.Body, typeof(Label)),
                HorizontalOptions = LayoutOptions.Start
            };
            Grid.SetRow(subscribeLabel, 1);
            subscribeLabel.SetDynamicResource(Label.TextColorProperty, "PrimaryTextColor");
            var subscribeTap = new TapGestureRecognizer();
            subscribeTap.SetBinding(TapGestureRecognizer.CommandProperty, "SubscribeCommand");
            subscribeLabel.GestureRecognizers.Add(subscribeTap);
            tipTextLayout.Children.Add(subscribeLabel);

            tipGrid.Children.Add(tipTextLayout);

            var closeGlyph = new FontImageSource
            {
                FontFamily = (string)Application.Current.Resources["IoniconsFontFamily"],
                Glyph = FontGlyphs.Cancel
            };
            closeGlyph.SetDynamicResource(FontImageSource.ColorProperty, "PrimaryTextColor");

            var closeImage = new Image
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Source = closeGlyph
            };
            var closeTap = new TapGestureRecognizer();
            closeTap.SetBinding(TapGestureRecognizer.CommandProperty, "HideSubscribeTip2Command");
            closeImage.GestureRecognizers.Add(closeTap);
            tipGrid.Children.Add(closeImage);

            tipLayout.Children.Add(tipGrid);
            mainGrid.Children.Add(tipLayout);

            listLogs = new InfiniteListView
            {
                Margin = new Thickness(0),
                BackgroundColor = Color.Transparent,
                VerticalOptions = LayoutOptions.FillAndExpand,
                SeparatorVisibility = SeparatorVisibility.None,
                AutomationId = "listLogs",
                IsPullToRefreshEnabled = true,
                ItemTemplate = logTemplateSelector,
                HasUnevenRows = true
            };
            listLogs.ItemSelected += ListLogs_ItemSelected;
            listLogs.SetBinding(ListView.ItemsSourceProperty, "Logs");
            listLogs.SetBinding(InfiniteListView.LoadMoreCommandProperty, "LoadMoreCommand");
            Grid.SetRow(listLogs, 1);
            listLogs.SetBinding(ListView.IsRefreshingProperty, "Refreshing");
            listLogs.SetBinding(ListView.RefreshCommandProperty, "RefreshCommand");
            listLogs.Header = new BoxView
            {
                HeightRequest = Device.RuntimePlatform == Device.UWP ? 0 : 5
            };

            var footerLayout = new StackLayout { Margin = new Thickness(0, 0, 0, 10) };

            var emptyLayout = new StackLayout();
            Grid.SetRow(emptyLayout, 1);
            emptyLayout.SetBinding(IsVisibleProperty, "ShowEmpty");
            emptyLayout.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 18, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                Text = "Start logging!"
            });
            emptyLayout.Children.Add(new Label
            {
                Margin = new Thickness(15, 15, 15, 0),
                Text = "Looks like you haven't added any logs yet..."
            });
            var newLogButton = new Button
            {
                Text = "Start a New Log",
                Margin = new Thickness(15, 15, 15, 15),
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            newLogButton.SetBinding(Button.CommandProperty, "NewTestLogCommand");
            newLogButton.SetDynamicResource(StyleProperty, "button");
            emptyLayout.Children.Add(newLogButton);
            footerLayout.Children.Add(emptyLayout);

            var loadingIndicator = new ActivityIndicator
            {
                Margin = new Thickness(10, 10, 10, 0),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End
            };
            loadingIndicator.SetBinding(IsEnabledProperty, "LoadingMore");
            loadingIndicator.SetBinding(IsVisibleProperty, "LoadingMore");
            loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "LoadingMore");
            footerLayout.Children.Add(loadingIndicator);

            var listEndSpacer = new BoxView { HeightRequest = 5 };
            listEndSpacer.SetBinding(IsVisibleProperty, "ShowList");
            footerLayout.Children.Add(listEndSpacer);

            listLogs.Footer = footerLayout;
            mainGrid.Children.Add(listLogs);

            Content = mainGrid;
        }
    }
}
