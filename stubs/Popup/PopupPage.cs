// Stand-in for Rg.Plugins.Popup's PopupPage: a ContentPage that PopupNavigation shows as a
// modal page. The popup settings are kept as properties; nothing here draws a backdrop or
// animates.
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty HasSystemPaddingProperty =
            BindableProperty.Create(nameof(HasSystemPadding), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(ScaleAnimation), typeof(PopupPage));

        /// <summary>
        /// Whether a tap outside the popup's content should close it.
        /// </summary>
        public bool CloseWhenBackgroundIsClicked
        {
            get { return (bool)GetValue(CloseWhenBackgroundIsClickedProperty); }
            set { SetValue(CloseWhenBackgroundIsClickedProperty, value); }
        }

        /// <summary>
        /// Whether the content keeps clear of the system bars.
        /// </summary>
        public bool HasSystemPadding
        {
            get { return (bool)GetValue(HasSystemPaddingProperty); }
            set { SetValue(HasSystemPaddingProperty, value); }
        }

        /// <summary>
        /// How the popup would enter and leave; kept, not played.
        /// </summary>
        public ScaleAnimation Animation
        {
            get { return (ScaleAnimation)GetValue(AnimationProperty); }
            set { SetValue(AnimationProperty, value); }
        }
    }
}
