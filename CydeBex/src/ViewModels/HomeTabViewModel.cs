/*
 * Exposes AddLogCommand, which builds a new AsyncCommand calling AddNewLog on every read.
 */
using System.Windows.Input;

namespace CydeBex.ViewModels
{
    public class HomeTabViewModel : BaseViewModel
    {
        public ICommand AddLogCommand => new AsyncCommand(() => AddNewLog());
    }
}
