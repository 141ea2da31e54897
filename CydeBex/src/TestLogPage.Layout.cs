/*
 * Builds the test results page in code rather than from markup: Save and Cancel toolbar items
 * bound to commands, a pool picker, a timestamp picker and a card of numeric entries. Each entry
 * binds two-way to a path on the binding context and has an advice label under it. The optional
 * rows are shown only when the matching pool tracking flag is true.
 */
using System;
using PoolMath;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TestLogPage : ContentPage
    {
        /// <summary>
        /// The entries are kept as fields so the page can reach them after it is built.
        /// </summary>
        private HumbleEntry logFC;
        private HumbleEntry logCC;
        private HumbleEntry logPH;
        private HumbleEntry logTA;
        private HumbleEntry logCH;
        private HumbleEntry logCYA;
        private HumbleEntry logSalt;
        private HumbleEntry logBorates;
        private HumbleEntry logWaterTemp;

        /// <summary>
        /// Passes null to the other constructor.
        /// </summary>
        public TestLogPage() : this(null)
        {
        }

        /// <summary>
        /// One converter instance serves both the resource dictionary and the timestamp binding.
        /// </summary>
        private void InitializeComponent()
        {
            var utcToLocalConverter = new UtcToLocalDateTimeConverter();
            Resources = new ResourceDictionary
            {
                { "NullableIntConverter", new NullableIntConverter() },
                { "UtcToLocalDateTimeConverter", utcToLocalConverter }
            };

            SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorPageBackground");
            Title = "Test Results";

            var saveItem = new ToolbarItem
            {
                Name = "Save",
                Order = ToolbarItemOrder.Primary,
                Priority = 1,
                AutomationId = "buttonSave"
            };
            saveItem.SetBinding(MenuItem.CommandProperty, "SaveCommand");
            saveItem.IconImageSource = new FontImageSource
            {
                FontFamily = (string)Application.Current.Resources["IoniconsFontFamily"],
                Glyph = FontGlyphs.Save,
                Color = Color.White
            };
            ToolbarItems.Add(saveItem);

            var cancelItem = new ToolbarItem
            {
                Name = "Cancel",
                Order = ToolbarItemOrder.Primary,
                Priority = 0,
                AutomationId = "buttonClose"
            };
            cancelItem.SetBinding(MenuItem.CommandProperty, "CancelCommand");
            cancelItem.SetValue(MenuItem.IconProperty, (FileImageSource)"cancel.png");
            cancelItem.IconImageSource = new FontImageSource
            {
                FontFamily = (string)Application.Current.Resources["IoniconsFontFamily"],
                Glyph = FontGlyphs.Cancel,
                Color = Color.White
            };
            ToolbarItems.Add(cancelItem);

            var container = new StackLayout();
            container.SetDynamicResource(VisualElement.StyleProperty, "stackLayoutContainer");

            // Pool selection
            var poolCard = new StackLayout();
            poolCard.SetBinding(VisualElement.IsVisibleProperty, "ShowPools");
            poolCard.SetDynamicResource(VisualElement.StyleProperty, "stackLayoutCard");

            var labelWhichPool = CreateKeyLabel("Which Pool");
            labelWhichPool.AutomationId = "labelWhichPool";
            poolCard.Children.Add(labelWhichPool);

            var poolPickerGrid = new Grid();
            poolPickerGrid.SetDynamicResource(VisualElement.StyleProperty, "gridPicker");
            var poolPicker = new BindablePicker();
            poolPicker.SetBinding(BindablePicker.ItemsSourceProperty, "Pools");
            poolPicker.DisplayMemberPath = "Name";
            poolPicker.SelectedValuePath = "Id";
            poolPicker.SetBinding(BindablePicker.SelectedItemProperty, new Binding("Pool", BindingMode.TwoWay));
            poolPickerGrid.Children.Add(poolPicker);
            poolPickerGrid.Children.Add(CreateDropdownArrow());
            poolCard.Children.Add(poolPickerGrid);
            container.Children.Add(poolCard);

            // Timestamp
            var timestampCard = new StackLayout();
            timestampCard.SetBinding(VisualElement.IsVisibleProperty, "ShowTimestamp");
            timestampCard.SetDynamicResource(VisualElement.StyleProperty, "stackLayoutCard");

            var labelTimestamp = CreateKeyLabel("Date & Time");
            labelTimestamp.AutomationId = "labelTimestamp";
            timestampCard.Children.Add(labelTimestamp);

            var timestampPicker = new DateTimePicker { HorizontalOptions = LayoutOptions.FillAndExpand };
            timestampPicker.SetBinding(DateTimePicker.ValueProperty, new Binding("Log.LogTimestamp", BindingMode.TwoWay, utcToLocalConverter));
            timestampCard.Children.Add(timestampPicker);
            container.Children.Add(timestampCard);

            // Test results
            var resultsCard = new StackLayout();
            resultsCard.SetDynamicResource(VisualElement.StyleProperty, "stackLayoutCard");

            var labelTitle = new Label
            {
                Text = "Test Results",
                FontAttributes = FontAttributes.Bold,
                Margin = new Thickness(0, 0, 0, 14)
            };
            labelTitle.SetDynamicResource(VisualElement.StyleProperty, "labelTitle");
            resultsCard.Children.Add(labelTitle);

            resultsCard.Children.Add(CreateKeyLabel("Free Chlorine"));
            logFC = CreateEntry("Free Chlorine", "FreeChlorine", "textFc");
            logFC.VerticalOptions = LayoutOptions.Center;
            resultsCard.Children.Add(logFC);
            resultsCard.Children.Add(CreateAdviceLabel("LastFreeChlorine"));

            var labelCC = CreateKeyLabel("Combined Chlorine");
            labelCC.Margin = new Thickness(0, 14, 0, 0);
            labelCC.SetBinding(VisualElement.IsVisibleProperty, "Pool.TrackCombinedChlorine");
            resultsCard.Children.Add(labelCC);
            logCC = CreateEntry("Combined Chlorine", "CombinedChlorine", "textCc");
            logCC.SetBinding(VisualElement.IsVisibleProperty, "Pool.TrackCombinedChlorine");
            resultsCard.Children.Add(logCC);
            var lastCC = CreateAdviceLabel("LastCombinedChlorine");
            lastCC.SetBinding(VisualElement.IsVisibleProperty, "Pool.TrackCombinedChlorine");
            resultsCard.Children.Add(lastCC);

            var labelPH = CreateKeyLabel("pH");
            labelPH.Margin = new Thickness(0, 14, 0, 0);
            resultsCard.Children.Add(labelPH);
            logPH = CreateEntry("pH", "Ph", "textPh");
            logPH.VerticalOptions = LayoutOptions.Center;
            resultsCard.Children.Add(logPH);
            resultsCard.Children.Add(CreateAdviceLabel("LastPh"));

            var labelTA = CreateKeyLabel("Total Alkalinity");
            labelTA.Margin = new Thickness(0, 14, 0, 0);
            resultsCard.Children.Add(labelTA);
            logTA = CreateEntry("Total Alkalinity", "TotalAlkalinity", "textTa");
            logTA.NumberIsDecimal = false;
            logTA.VerticalOptions = LayoutOptions.Center;
            resultsCard.Children.Add(logTA);
            resultsCard.Children.Add(CreateAdviceLabel("LastTotalAlkalinity"));

            var labelCH = CreateKeyLabel("Calcium Hardness");
            labelCH.Margin = new Thickness(0, 14, 0, 0);
            resultsCard.Children.Add(labelCH);
            logCH = CreateEntry("Calcium Hardness", "CalciumHardness", "textCh");
            logCH.NumberIsDecimal = false;
            logCH.VerticalOptions = LayoutOptions.Center;
            resultsCard.Children.Add(logCH);
            resultsCard.Children.Add(CreateAdviceLabel("LastCalciumHardness"));

            var labelCYA = CreateKeyLabel("CYA");
            labelCYA.Margin = new Thickness(0, 14, 0, 0);
            resultsCard.Children.Add(labelCYA);
            logCYA = CreateEntry("CYA", "Cya", "textCya");
            logCYA.NumberIsDecimal = false;
            logCYA.VerticalOptions = LayoutOptions.Center;
            resultsCard.Children.Add(logCYA);
            resultsCard.Children.Add(CreateAdviceLabel("LastCya"));

            var labelSalt = CreateKeyLabel("Salt");
            labelSalt.Margin = new Thickness(0, 14, 0, 0);
            labelSalt.SetBinding(VisualElement.IsVisibleProperty, "Pool.TrackSalt");
            resultsCard.Children.Add(labelSalt);
            logSalt = CreateEntry("Salt", "Salt", "textSalt");
            logSalt.NumberIsDecimal = false;
            logSalt.VerticalOptions = LayoutOptions.Center;
            logSalt.SetBinding(VisualElement.IsVisibleProperty, "Pool.TrackSalt");
            resultsCard.Children.Add(logSalt);
            var lastSalt = CreateAdviceLabel("LastSalt");
            lastSalt.SetBinding(VisualElement.IsVisibleProperty, "Pool.TrackSalt");
            resultsCard.Children.Add(lastSalt);

            var labelBorates = CreateKeyLabel("Borates");
            labelBorates.Margin = new Thickness(0, 14, 0, 0);
            labelBorates.SetBinding(VisualElement.IsVisibleProperty, "Pool.TrackBorates");
            resultsCard.Children.Add(labelBorates);
            logBorates = CreateEntry("Borates", "Borates", "textBorates");
            logBorates.NumberIsDecimal = false;
            logBorates.SetBinding(VisualElement.IsVisibleProperty, "Pool.TrackBorates");
            resultsCard.Children.Add(logBorates);
            var lastBorates = CreateAdviceLabel("LastBorates");
            lastBorates.SetBinding(VisualElement.IsVisibleProperty, "Pool.TrackBorates");
            resultsCard.Children.Add(lastBorates);

            var labelWaterTemp = CreateKeyLabel("Water Temperature");
            labelWaterTemp.Margin = new Thickness(0, 14, 0, 0);
            labelWaterTemp.SetBinding(VisualElement.IsVisibleProperty, "Pool.TrackWaterTemp");
            resultsCard.Children.Add(labelWaterTemp);

            var waterTempGrid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
            waterTempGrid.SetBinding(VisualElement.IsVisibleProperty, "Pool.TrackWaterTemp");
            waterTempGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            waterTempGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(64) });

            logWaterTemp = CreateEntry("Water Temperature", "WaterTemp", "textTemp");
            Grid.SetColumn(logWaterTemp, 0);
            waterTempGrid.Children.Add(logWaterTemp);

            var unitPickerGrid = new Grid { VerticalOptions = LayoutOptions.FillAndExpand };
            Grid.SetColumn(unitPickerGrid, 1);
            unitPickerGrid.SetDynamicResource(VisualElement.StyleProperty, "gridPicker");
            var unitPicker = new BindablePicker
            {
                WidthRequest = 60,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            unitPicker.SetBinding(BindablePicker.ItemsSourceProperty, new Binding("WaterTempUnits", BindingMode.TwoWay));
            unitPicker.SetBinding(BindablePicker.SelectedValueProperty, new Binding("SelectedWaterTempUnit", BindingMode.TwoWay));
            unitPicker.DisplayMemberPath = "Name";
            unitPicker.SelectedValuePath = "Value";
            unitPickerGrid.Children.Add(unitPicker);
            unitPickerGrid.Children.Add(CreateDropdownArrow());
            waterTempGrid.Children.Add(unitPickerGrid);
            resultsCard.Children.Add(waterTempGrid);

            var lastWaterTemp = CreateAdviceLabel("LastWaterTemp");
            lastWaterTemp.SetBinding(VisualElement.IsVisibleProperty, "Pool.TrackWaterTemp");
            resultsCard.Children.Add(lastWaterTemp);

            // Calculated CSI
            var csiRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0, 24, 6, 0)
            };
            csiRow.SetBinding(VisualElement.IsVisibleProperty, "Pool.TrackCSI");

            var labelCsi = new Label
            {
                FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                Text = "Calculated CSI:",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            labelCsi.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
            csiRow.Children.Add(labelCsi);

            var valueCsi = new Label
            {
                FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                HorizontalOptions = LayoutOptions.End,
                AutomationId = "textCsi"
            };
            valueCsi.SetBinding(Label.TextProperty, "CsiValue");
            valueCsi.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
            csiRow.Children.Add(valueCsi);

            resultsCard.Children.Add(csiRow);
            container.Children.Add(resultsCard);

            Content = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = container
            };
        }

        private static Label CreateKeyLabel(string text)
        {
            var label = new Label { Text = text };
            label.SetDynamicResource(VisualElement.StyleProperty, "labelKey");
            return label;
        }

        private static Label CreateAdviceLabel(string path)
        {
            var label = new Label { HorizontalOptions = LayoutOptions.End };
            // The right-aligned text comes straight from the given binding path, such as LastPh.
            label.SetBinding(Label.TextProperty, path);
            label.SetDynamicResource(VisualElement.StyleProperty, "labelAdviceTimestamp");
            return label;
        }

        private static Image CreateDropdownArrow()
        {
            var image = new Image();
            image.SetDynamicResource(VisualElement.StyleProperty, "imageDropdownArrow");
            return image;
        }

        /// <summary>
        /// Every entry gets a numeric keyboard and has TreatEmptyAsZero turned off; callers set
        /// NumberIsDecimal to false for whole-number readings.
        /// </summary>
        private HumbleEntry CreateEntry(string placeholder, string valuePath, string automationId)
        {
            var entry = new HumbleEntry
            {
                TreatEmptyAsZero = false,
                Placeholder = placeholder,
                Keyboard = Keyboard.Numeric,
                AutomationId = automationId
            };
            entry.SetBinding(HumbleEntry.ValueProperty, new Binding(valuePath, BindingMode.TwoWay));
            // Every entry shares one handler.
            entry.TextChanged += Handle_TextChanged;
            entry.SetDynamicResource(VisualElement.StyleProperty, "entry");
            return entry;
        }
    }
}
