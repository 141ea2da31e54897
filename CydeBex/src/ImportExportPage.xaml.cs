/*
 * Sets up a page where the user picks an export file name and format. The constructor seeds a
 * dated name and selects the first format. Changing the format swaps the name's extension on the
 * main thread.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CydeBex
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ImportExportPage : ContentPage
	{
		public ImportExportPage()
		{
			InitializeComponent();

			textFilename.Text = "PoolMath.TestLogs." + DateTime.Now.ToString("yyyy-MM-dd") + ".csv";
            pickerFormat.SelectedIndex = 0;
        }

        protected void Handle_Clicked(object sender, EventArgs e)
        {

        }

        void Handle_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            Device.BeginInvokeOnMainThread(
               () =>
               {
                   if (string.IsNullOrWhiteSpace(textFilename.Text)) return;

                   // Any index other than 0 or 1, including -1 for no selection, keeps .xlsx.
                   string extension = ".xlsx";
                   if(pickerFormat.SelectedIndex == 0)
                   {
                       extension = ".xlsx";
                   }
                   else if (pickerFormat.SelectedIndex == 1)
                   {
                       extension = ".csv";
                   }

                   // Only the last extension is replaced, so "a.b.csv" at index 0 becomes
                   // "a.b.xlsx". Any directory part is dropped.
                   textFilename.Text = System.IO.Path.GetFileNameWithoutExtension(textFilename.Text) + extension;
               });
        }
    }
}
