/*
 * Gives a navigation page a bar in the primary style color with white text. Each time the page
 * appears it re-announces both bar color properties, so anything bound to them reads them again.
 */
using Xamarin.Forms;

namespace CydeBex
{
    public class BarColorNavigationPage : NavigationPage
    {
        public BarColorNavigationPage(Page root, string pageBgColorResourceKey = null) : base(root)
        {
            BarBackgroundColor = StyleHelper.Primary;
            BarTextColor = Color.FromHex("#FFF");
        }

        public BarColorNavigationPage(Page root, string barBgColorResourceKey, string pageBgColorResourceKey = null) : base(root)
        {
            BarBackgroundColor = StyleHelper.Primary;
            BarTextColor = Color.FromHex("#FFF");
        }

        public bool IsRoot { get; set; }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Raising change notices without changing the values makes listeners reread the
            // current bar colors.
            this.OnPropertyChanged(NavigationPage.BarBackgroundColorProperty.PropertyName);
            this.OnPropertyChanged(NavigationPage.BarTextColorProperty.PropertyName);
        }
    }
}
