/*
 * Contract that takes a MasterDetailPage and a pool page to set up.
 */
using Xamarin.Forms;

namespace CydeBex
{
    public interface IUwpService
    {
        void SetupPages(MasterDetailPage master, Page poolPage);
    }
}
