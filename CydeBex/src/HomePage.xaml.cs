/*
 * Home page code-behind; its constructor only builds the layout declared in the page's XAML by
 * calling InitializeComponent.
 */
using Microsoft.AppCenter.Analytics;
using Humanizer;
using Xamarin.Essentials;
using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;

namespace CydeBex
{
    public partial class HomePage : ContentPage
    {
        public HomePage()
        {
            InitializeComponent();
        }
    }
}
