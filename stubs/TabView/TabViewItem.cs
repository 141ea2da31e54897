// Stand-in for Xamarin.Forms.TabView's TabViewItem: one tab. Its ControlTemplate draws the tab's
// header in the strip (binding to Text, FontSize, CurrentIcon, CurrentTextColor); Content is
// what the TabView shows while the tab is selected. A tap on the header either runs TapCommand
// (a tab with a command acts as a button and is not selected) or selects the tab.
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.Forms.TabView
{
    [ContentProperty(nameof(Content))]
    public class TabViewItem : TemplatedView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(TabViewItem));

        public static readonly BindableProperty FontSizeProperty =
            BindableProperty.Create(nameof(FontSize), typeof(double), typeof(TabViewItem), 14.0);

        public static readonly BindableProperty TextColorProperty =
            BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(TabViewItem), Color.Default,
                propertyChanged: (b, o, n) => ((TabViewItem)b).UpdateCurrent());

        public static readonly BindableProperty TextColorSelectedProperty =
            BindableProperty.Create(nameof(TextColorSelected), typeof(Color), typeof(TabViewItem), Color.Default,
                propertyChanged: (b, o, n) => ((TabViewItem)b).UpdateCurrent());

        public static readonly BindableProperty IconProperty =
            BindableProperty.Create(nameof(Icon), typeof(ImageSource), typeof(TabViewItem),
                propertyChanged: (b, o, n) => ((TabViewItem)b).UpdateCurrent());

        public static readonly BindableProperty TapCommandProperty =
            BindableProperty.Create(nameof(TapCommand), typeof(ICommand), typeof(TabViewItem));

        public static readonly BindableProperty ContentProperty =
            BindableProperty.Create(nameof(Content), typeof(View), typeof(TabViewItem));

        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabViewItem), false,
                propertyChanged: (b, o, n) => ((TabViewItem)b).UpdateCurrent());

        static readonly BindablePropertyKey CurrentIconPropertyKey =
            BindableProperty.CreateReadOnly(nameof(CurrentIcon), typeof(ImageSource), typeof(TabViewItem), null);

        public static readonly BindableProperty CurrentIconProperty = CurrentIconPropertyKey.BindableProperty;

        static readonly BindablePropertyKey CurrentTextColorPropertyKey =
            BindableProperty.CreateReadOnly(nameof(CurrentTextColor), typeof(Color), typeof(TabViewItem), Color.Default);

        public static readonly BindableProperty CurrentTextColorProperty = CurrentTextColorPropertyKey.BindableProperty;

        public TabViewItem()
        {
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Tapped?.Invoke(this, EventArgs.Empty)) });
        }

        /// <summary>
        /// Raised when the header is tapped; the owning TabView acts on it.
        /// </summary>
        internal event EventHandler Tapped;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public double FontSize
        {
            get { return (double)GetValue(FontSizeProperty); }
            set { SetValue(FontSizeProperty, value); }
        }

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }

        public Color TextColorSelected
        {
            get { return (Color)GetValue(TextColorSelectedProperty); }
            set { SetValue(TextColorSelectedProperty, value); }
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public ICommand TapCommand
        {
            get { return (ICommand)GetValue(TapCommandProperty); }
            set { SetValue(TapCommandProperty, value); }
        }

        public View Content
        {
            get { return (View)GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        /// <summary>
        /// Set by the owning TabView.
        /// </summary>
        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            internal set { SetValue(IsSelectedProperty, value); }
        }

        /// <summary>
        /// The icon the header shows now.
        /// </summary>
        public ImageSource CurrentIcon
        {
            get { return (ImageSource)GetValue(CurrentIconProperty); }
        }

        /// <summary>
        /// TextColorSelected while selected (when it is set), else TextColor.
        /// </summary>
        public Color CurrentTextColor
        {
            get { return (Color)GetValue(CurrentTextColorProperty); }
        }

        void UpdateCurrent()
        {
            // This stub always gives Icon as CurrentIcon, whether or not the tab is selected. The
            // library's TabViewItem also has an IconSelected property, which it shows while the
            // tab is selected.
            SetValue(CurrentIconPropertyKey, Icon);
            var selectedColor = IsSelected && TextColorSelected != Color.Default;
            SetValue(CurrentTextColorPropertyKey, selectedColor ? TextColorSelected : TextColor);
        }
    }
}
