/*
 * Empty view model for the pool tab page; adds nothing to BaseViewModel.
 */
namespace CydeBex
{
    public class PoolTabPageViewModel : BaseViewModel
    {
        public PoolTabPageViewModel()
        {
        }
    }
}
