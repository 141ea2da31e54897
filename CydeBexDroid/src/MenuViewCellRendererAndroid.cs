/*
 * Renderer for MenuViewCell that builds each cell with the standard ViewCellRenderer. When the
 * parent is a ListView, it gives that list the no_on_click_feedback selector and a transparent
 * cache color hint.
 */
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Color = Android.Graphics.Color;
using AndroidApp = Android.App.Application;

[assembly: ExportRenderer(typeof(CydeBex.MenuViewCell), typeof(CydeBex.Droid.MenuViewCellRendererAndroid))]
namespace CydeBex.Droid
{
    public class MenuViewCellRendererAndroid : Xamarin.Forms.Platform.Android.ViewCellRenderer
    {
        protected override Android.Views.View GetCellCore(Xamarin.Forms.Cell item, Android.Views.View convertView, Android.Views.ViewGroup parent, Context context)
        {
            Android.Views.View cell = base.GetCellCore(item, convertView, parent, context);
            // This runs on every cell fetch, including recycled cells, so the list's selector is
            // set again each time. Parents that are not a ListView are left alone.
            if (parent is Android.Widget.ListView listView) {
                listView.SetSelector(Resource.Drawable.no_on_click_feedback);
                listView.CacheColorHint = Color.Transparent;
            }
            return cell;
        }
    }
}
