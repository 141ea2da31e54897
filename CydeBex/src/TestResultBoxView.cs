using Xamarin.Forms;

namespace CydeBex
{
    /// <summary>
    /// One reading on a timeline test log card: the title in the chemical's colour above the value
    /// formatted with ValueFormat, or "--" when there is no value.
    /// </summary>
    public class TestResultBoxView : ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create("Title", typeof(string), typeof(TestResultBoxView), string.Empty);
        public static readonly BindableProperty ValueProperty = BindableProperty.Create("Value", typeof(double?), typeof(TestResultBoxView), null);
        public static readonly BindableProperty ValueFormatProperty = BindableProperty.Create("ValueFormat", typeof(string), typeof(TestResultBoxView), null);
        public static readonly BindableProperty ChemicalColorProperty = BindableProperty.Create("ChemicalColor", typeof(Color), typeof(TestResultBoxView), Color.Default);

        private readonly Label titleLabel;
        private readonly Label valueLabel;

        public TestResultBoxView()
        {
            // Fixed width, so boxes on a card line up whatever their text.
            WidthRequest = 64;
            SetDynamicResource(BackgroundColorProperty, "TestResultsBoxBackgroundColor");

            titleLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Caption, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center
            };
            // "--" is set up front because a property left at its default raises no change, so
            // OnPropertyChanged never fills the label for a null Value.
            valueLabel = new Label
            {
                Text = "--",
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            };
            valueLabel.SetDynamicResource(VisualElement.StyleProperty, "labelValue");

            Content = new StackLayout
            {
                Spacing = 2,
                VerticalOptions = LayoutOptions.Center,
                Children = { titleLabel, valueLabel }
            };
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public double? Value
        {
            get { return (double?)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string ValueFormat
        {
            get { return (string)GetValue(ValueFormatProperty); }
            set { SetValue(ValueFormatProperty, value); }
        }

        public Color ChemicalColor
        {
            get { return (Color)GetValue(ChemicalColorProperty); }
            set { SetValue(ChemicalColorProperty, value); }
        }

        /// <summary>
        /// The labels are updated here rather than bound, and one property is handled per call.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (propertyName == TitleProperty.PropertyName)
            {
                titleLabel.Text = Title;
            }
            else if (propertyName == ValueProperty.PropertyName || propertyName == ValueFormatProperty.PropertyName)
            {
                // A null ValueFormat uses the general format, so 7.5 gives "7.5"; with "0.0", 7
                // gives "7.0"; with "F0", 7.6 gives "8".
                valueLabel.Text = Value.HasValue ? Value.Value.ToString(ValueFormat) : "--";
            }
            else if (propertyName == ChemicalColorProperty.PropertyName)
            {
                // Until ChemicalColor is set, the title keeps the colour its label would otherwise
                // have.
                titleLabel.TextColor = ChemicalColor;
            }
        }
    }
}
