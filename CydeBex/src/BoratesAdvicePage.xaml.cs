/*
 * Shows borates advice for the current pool: the page binds a view model built from the pool's
 * borates readings, uses borates accents and keeps the screen on while visible, and cancels on
 * leaving.
 */
using PoolMath.Data;

namespace CydeBex {
   public partial class BoratesAdvicePage {
      BoratesAdviceViewModel viewModel;

      public BoratesAdvicePage() {
         EventService.OpenPage<BoratesAdvicePage>();
         Pool currentPool = DataClient.Instance.CurrentPool;
         // Null-conditional access hands the view model null readings when there is no current
         // pool or overview.
         viewModel = new BoratesAdviceViewModel(currentPool?.Overview?.Borates, currentPool?.Overview?.LastBorates);
         viewModel.Parent = this;
         BindingContext = viewModel;
         InitializeComponent();
         App.SetAccentColors("BoratesAccentColor");
      }

      protected override void OnAppearing() {
         App.SetAccentColors("BoratesAccentColor");
         base.OnAppearing();
         DisplayService.KeepScreenOn = true;
         targetValue.Focus();
      }

      protected override void OnDisappearing() {
         // Leaving the page runs cancel only when the command allows it.
         if (viewModel.CancelCommand.CanExecute(null))
            viewModel.CancelCommand.Execute(null);
         App.SetAccentColors("BarBackgroundColor", true);
         DisplayService.KeepScreenOn = false;
         base.OnDisappearing();
      }
   }
}
