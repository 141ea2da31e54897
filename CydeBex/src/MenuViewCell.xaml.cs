/*
 * A menu list cell built from XAML; on WebAssembly its root StackLayout gets 12 units of top
 * padding.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class MenuViewCell : ViewCell
	{
		public MenuViewCell ()
		{
			InitializeComponent ();
			if (App.IsWASM)
			{
				((StackLayout)this.View).Padding = new Thickness(0, 12, 0, 0);
			}
		}
	}
}
