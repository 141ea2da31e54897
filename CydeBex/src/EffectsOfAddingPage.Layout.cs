/*
 * Builds this page's controls in code, binding them to view-model properties by name.
 */
using System.Linq;
using PoolMath;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using System.Windows.Input;

namespace CydeBex
{
    public partial class EffectsOfAddingPage : ContentPage
    {
        /// <summary>
        /// Inverted bindings make IsSWG and EffectsVisible swap which sections show.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("InvertedBoolConverter", new InvertedBoolConverter());
            var invertedBoolConverter = (IValueConverter)Resources["InvertedBoolConverter"];

            SetDynamicResource(VisualElement.BackgroundColorProperty, "ColorPageBackground");
            Title = "Effects of Adding";

            var scrollView = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
            };

            var stackLayoutContainer = new StackLayout();
            stackLayoutContainer.SetDynamicResource(VisualElement.StyleProperty, "stackLayoutContainer");

            // Main pool volume indicator at the top of the screen
            var poolVolumeControl = new PoolVolumeControl();
            poolVolumeControl.SetBinding(PoolVolumeControl.VolumeProperty, new Binding("PoolVolume", BindingMode.TwoWay));
            poolVolumeControl.SetBinding(PoolVolumeControl.VolumeUnitProperty, new Binding("PoolVolumeUnit", BindingMode.TwoWay));
            stackLayoutContainer.Children.Add(poolVolumeControl);

            var stackLayoutCard = new StackLayout();
            stackLayoutCard.SetDynamicResource(VisualElement.StyleProperty, "stackLayoutCard");

            // Chem adders section
            var labelTitle = new Label
            {
                Text = "Chemical Additions",
                Margin = new Thickness(0, 0, 0, 10),
            };
            labelTitle.SetDynamicResource(VisualElement.StyleProperty, "labelTitle");
            stackLayoutCard.Children.Add(labelTitle);

            var gridPicker = new Grid();
            gridPicker.SetDynamicResource(VisualElement.StyleProperty, "gridPicker");

            var chemTypes = new BindablePicker();
            chemTypes.SetBinding(BindablePicker.ItemsSourceProperty, new Binding("ChemicalAdditionTypes", BindingMode.TwoWay));
            chemTypes.SetBinding(BindablePicker.SelectedValueProperty, new Binding("SelectedType", BindingMode.TwoWay));
            chemTypes.DisplayMemberPath = "Name";
            chemTypes.SelectedValuePath = "This";
            gridPicker.Children.Add(chemTypes);

            var imageDropdownArrow = new Image();
            imageDropdownArrow.SetDynamicResource(VisualElement.StyleProperty, "imageDropdownArrow");
            gridPicker.Children.Add(imageDropdownArrow);
            stackLayoutCard.Children.Add(gridPicker);

            // Bleach Percent
            var labelBleach = new Label
            {
                Text = "Bleach Percentage",
                Margin = new Thickness(0, 10, 0, 0),
            };
            labelBleach.SetDynamicResource(VisualElement.StyleProperty, "labelKey");
            labelBleach.SetBinding(VisualElement.IsVisibleProperty, "ShowBleachPercent");
            stackLayoutCard.Children.Add(labelBleach);

            var textPercent = new HumbleEntry
            {
                Placeholder = "Bleach %",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Numeric,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "textPercent",
            };
            textPercent.SetBinding(HumbleEntry.ValueProperty, new Binding("BleachPercent", BindingMode.TwoWay));
            textPercent.SetBinding(VisualElement.IsVisibleProperty, "ShowBleachPercent");
            textPercent.SetDynamicResource(VisualElement.StyleProperty, "entry");
            stackLayoutCard.Children.Add(textPercent);

            // The label showing the amount to add
            var labelAmount = new Label
            {
                Text = "Amount",
                Margin = new Thickness(0, 10, 0, 0),
            };
            labelAmount.SetDynamicResource(VisualElement.StyleProperty, "labelKey");
            labelAmount.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSWG", converter: invertedBoolConverter));
            stackLayoutCard.Children.Add(labelAmount);

            // For most chemical additions, enter the amount here
            var gridValue = new Grid();
            gridValue.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSWG", converter: invertedBoolConverter));
            gridValue.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            gridValue.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var textAmount = new HumbleEntry
            {
                Placeholder = "Chemical Amount",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Numeric,
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "textAmount",
            };
            Grid.SetColumn(textAmount, 0);
            textAmount.SetBinding(HumbleEntry.ValueProperty, new Binding("Amount", BindingMode.TwoWay));
            textAmount.SetDynamicResource(VisualElement.StyleProperty, "entry");
            gridValue.Children.Add(textAmount);

            var gridUnitPicker = new Grid();
            Grid.SetColumn(gridUnitPicker, 1);
            gridUnitPicker.SetDynamicResource(VisualElement.StyleProperty, "gridPicker");

            chemUnits = new BindablePicker();
            chemUnits.SetBinding(BindablePicker.ItemsSourceProperty, new Binding("ChemicalUnits"));
            chemUnits.SetBinding(BindablePicker.SelectedValueProperty, new Binding("SelectedUnitOfMeasurement", BindingMode.TwoWay));
            chemUnits.DisplayMemberPath = "Name";
            chemUnits.SelectedValuePath = "This";
            gridUnitPicker.Children.Add(chemUnits);

            imageDropdownArrow = new Image();
            imageDropdownArrow.SetDynamicResource(VisualElement.StyleProperty, "imageDropdownArrow");
            gridUnitPicker.Children.Add(imageDropdownArrow);
            gridValue.Children.Add(gridUnitPicker);
            stackLayoutCard.Children.Add(gridValue);

            // Salt water generator section
            var stackLayoutSwg = new StackLayout();
            stackLayoutSwg.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSWG"));

            var labelSwgOutput = new Label
            {
                Text = "24 Hour SWG Output",
                Margin = new Thickness(0, 10, 0, 0),
            };
            labelSwgOutput.SetDynamicResource(VisualElement.StyleProperty, "labelKey");
            stackLayoutSwg.Children.Add(labelSwgOutput);

            var stackLayoutPounds = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
            };

            var textSwgPounds = new HumbleEntry
            {
                Placeholder = "Pounds",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Numeric,
                AutomationId = "textSwgPounds",
            };
            textSwgPounds.SetBinding(HumbleEntry.ValueProperty, new Binding("SwgPounds", BindingMode.TwoWay));
            textSwgPounds.SetDynamicResource(VisualElement.StyleProperty, "entry");
            stackLayoutPounds.Children.Add(textSwgPounds);

            var buttonPickSwg = new ImageButton
            {
                Source = "search.png",
                Margin = new Thickness(0, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center,
                HeightRequest = 24,
                MinimumHeightRequest = 24,
                WidthRequest = 24,
                MinimumWidthRequest = 24,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.End,
            };
            buttonPickSwg.SetBinding(ImageButton.CommandProperty, "PickSwgCommand");
            stackLayoutPounds.Children.Add(buttonPickSwg);
            stackLayoutSwg.Children.Add(stackLayoutPounds);

            var labelCalculate = new Label
            {
                Text = "What would you like to calculate?",
                Margin = new Thickness(0, 10, 0, 0),
            };
            labelCalculate.SetDynamicResource(VisualElement.StyleProperty, "labelKey");
            stackLayoutSwg.Children.Add(labelCalculate);

            var gridCalculateForPicker = new Grid();
            gridCalculateForPicker.SetDynamicResource(VisualElement.StyleProperty, "gridPicker");

            var calculateForPicker = new BindablePicker();
            calculateForPicker.SetBinding(BindablePicker.ItemsSourceProperty, new Binding("CalculateFors"));
            calculateForPicker.DisplayMemberPath = "Name";
            calculateForPicker.SelectedValuePath = "Value";
            calculateForPicker.SetBinding(BindablePicker.SelectedItemProperty, new Binding("SelectedSwgCalculateFor", BindingMode.TwoWay));
            gridCalculateForPicker.Children.Add(calculateForPicker);

            Image imageCalculateForArrow = new Image();
            imageCalculateForArrow.SetDynamicResource(VisualElement.StyleProperty, "imageDropdownArrow");
            gridCalculateForPicker.Children.Add(imageCalculateForArrow);
            stackLayoutSwg.Children.Add(gridCalculateForPicker);

            // SWG Percent
            var stackLayoutSwgPercent = new StackLayout();
            stackLayoutSwgPercent.SetBinding(VisualElement.IsVisibleProperty, "ShowSwgPercent");

            var labelSwgPercent = new Label
            {
                Text = "SWG %",
                Margin = new Thickness(0, 10, 0, 0),
            };
            labelSwgPercent.SetDynamicResource(VisualElement.StyleProperty, "labelKey");
            stackLayoutSwgPercent.Children.Add(labelSwgPercent);

            var textSwgPercent = new HumbleEntry
            {
                Placeholder = "%",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Numeric,
                AutomationId = "textSwgPercent",
            };
            textSwgPercent.SetBinding(HumbleEntry.ValueProperty, new Binding("SwgPercent", BindingMode.TwoWay));
            textSwgPercent.SetDynamicResource(VisualElement.StyleProperty, "entry");
            stackLayoutSwgPercent.Children.Add(textSwgPercent);
            stackLayoutSwg.Children.Add(stackLayoutSwgPercent);

            // SWG Time
            var stackLayoutSwgTime = new StackLayout();
            stackLayoutSwgTime.SetBinding(VisualElement.IsVisibleProperty, "ShowSwgTime");

            var labelSwgTime = new Label
            {
                Text = "Pump Run Time",
                Margin = new Thickness(0, 10, 0, 0),
            };
            labelSwgTime.SetDynamicResource(VisualElement.StyleProperty, "labelKey");
            stackLayoutSwgTime.Children.Add(labelSwgTime);

            var textSwgTime = new HumbleEntry
            {
                Placeholder = "Hours",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Numeric,
                AutomationId = "textSwgTime",
            };
            textSwgTime.SetBinding(HumbleEntry.ValueProperty, new Binding("SwgTime", BindingMode.TwoWay));
            textSwgTime.SetDynamicResource(VisualElement.StyleProperty, "entry");
            stackLayoutSwgTime.Children.Add(textSwgTime);
            stackLayoutSwg.Children.Add(stackLayoutSwgTime);

            // SWG Fc
            var stackLayoutSwgFc = new StackLayout();
            stackLayoutSwgFc.SetBinding(VisualElement.IsVisibleProperty, "ShowSwgFc");

            var labelSwgFc = new Label
            {
                Text = "Free Chlorine Generated",
                Margin = new Thickness(0, 10, 0, 0),
            };
            labelSwgFc.SetDynamicResource(VisualElement.StyleProperty, "labelKey");
            labelSwgFc.SetBinding(VisualElement.IsVisibleProperty, "IsSWG");
            stackLayoutSwgFc.Children.Add(labelSwgFc);

            var stackLayoutPpm = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
            };

            var textSwgFc = new HumbleEntry
            {
                Placeholder = "PPM",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Keyboard = Keyboard.Numeric,
                AutomationId = "textSwgFc",
            };
            textSwgFc.SetBinding(HumbleEntry.ValueProperty, new Binding("SwgFc", BindingMode.TwoWay));
            textSwgFc.SetDynamicResource(VisualElement.StyleProperty, "entry");
            stackLayoutPpm.Children.Add(textSwgFc);

            var labelPpm = new Label
            {
                Text = "ppm",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            labelPpm.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
            stackLayoutPpm.Children.Add(labelPpm);

            stackLayoutSwgFc.Children.Add(stackLayoutPpm);
            stackLayoutSwg.Children.Add(stackLayoutSwgFc);

            stackLayoutCard.Children.Add(stackLayoutSwg);
            stackLayoutContainer.Children.Add(stackLayoutCard);

            var stackLayoutEffectsCard = new StackLayout();
            stackLayoutEffectsCard.SetBinding(VisualElement.IsVisibleProperty, new Binding("EffectsVisible"));
            stackLayoutEffectsCard.SetDynamicResource(VisualElement.StyleProperty, "stackLayoutCard");

            var labelEffects = new Label
            {
                Text = "Effects",
            };
            labelEffects.SetDynamicResource(VisualElement.StyleProperty, "labelTitle");
            stackLayoutEffectsCard.Children.Add(labelEffects);

            MainRepeater = new Repeater();
            MainRepeater.SetBinding(Repeater.ItemsSourceProperty, new Binding("Effects"));

            // Each effect row shows the effect's FormattedText.
            MainRepeater.SetValue(Repeater.ItemTemplateProperty, CreateEffectTemplate());

            stackLayoutEffectsCard.Children.Add(MainRepeater);

            var labelNote = new Label
            {
                Margin = new Thickness(0, 10, 0, 0),
                Text = "Calculations are based on optimal conditions and may not accurately reflect your actual SWG output.",
                FontAttributes = FontAttributes.Italic,
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
            };
            labelNote.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSWG"));
            labelNote.SetDynamicResource(VisualElement.StyleProperty, "labelValue");

            stackLayoutEffectsCard.Children.Add(labelNote);
            stackLayoutContainer.Children.Add(stackLayoutEffectsCard);

            var stackLayoutNoEffectsCard = new StackLayout();
            stackLayoutNoEffectsCard.SetBinding(VisualElement.IsVisibleProperty, new Binding("EffectsVisible", converter: invertedBoolConverter));
            stackLayoutNoEffectsCard.SetDynamicResource(VisualElement.StyleProperty, "stackLayoutCard");

            var labelNoEffects = new Label
            {
                Text = "Effects",
            };
            labelNoEffects.SetDynamicResource(VisualElement.StyleProperty, "labelTitle");
            stackLayoutNoEffectsCard.Children.Add(labelNoEffects);

            Label labelNoChanges = new Label
            {
                Text = "No significant changes to the water chemistry.",
            };
            labelNoChanges.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
            stackLayoutNoEffectsCard.Children.Add(labelNoChanges);

            stackLayoutContainer.Children.Add(stackLayoutNoEffectsCard);

            var stackLayoutPhCard = new StackLayout();
            stackLayoutPhCard.SetBinding(VisualElement.IsVisibleProperty, new Binding("PhNoteVisible"));
            stackLayoutPhCard.SetDynamicResource(VisualElement.StyleProperty, "stackLayoutCard");

            var labelPhNote = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                Text = "Note: pH calculations are not exact.",
                Margin = new Thickness(0, 0, 0, 6),
                FontAttributes = FontAttributes.Bold,
            };
            labelPhNote.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
            stackLayoutPhCard.Children.Add(labelPhNote);

            var labelPhNoteExtended = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                Text = "These numbers are only suggestive of the relative magnitude of the pH change you can expect.",
                Margin = new Thickness(0, 0, 0, 6),
            };
            labelPhNoteExtended.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
            stackLayoutPhCard.Children.Add(labelPhNoteExtended);

            var labelPhBullets = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                Text = "Small changes, +/- 0.4, with pH between 7.2-7.8, TA around 80-120, and Borates near zero will be approximately correct.",
                Margin = new Thickness(0, 0, 0, 6),
            };
            labelPhBullets.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
            stackLayoutPhCard.Children.Add(labelPhBullets);

            var labelPhBulletsExtended = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                Text = "The further you go from those ranges the less these pH changes will correspond to reality.",
                Margin = new Thickness(0, 0, 0, 6),
            };
            labelPhBulletsExtended.SetDynamicResource(VisualElement.StyleProperty, "labelValue");
            stackLayoutPhCard.Children.Add(labelPhBulletsExtended);

            stackLayoutContainer.Children.Add(stackLayoutPhCard);

            scrollView.Content = stackLayoutContainer;
            Content = scrollView;
        }
    }
}
