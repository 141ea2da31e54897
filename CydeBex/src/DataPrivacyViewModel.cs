/*
 * View model for a modal data-privacy page. It holds a share-data flag seeded by the caller. Its
 * cancel command closes the modal, then passes the flag's current value to the completion
 * callback.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace CydeBex
{
   public class DataPrivacyViewModel : BaseViewModel
   {

      public DataPrivacyViewModel(INavigation navigation, bool shareEnabled, Action<bool> onCompleted)
      {
         this.ShareData = shareEnabled; 
         this.Navigation = navigation;
         this.OnCompleted = onCompleted;
      }

      public Action<bool> OnCompleted { get; set; }
      public INavigation Navigation { get; private set; }

      public bool ShareData { get; set; }

      ICommand cancelCommand;
      public ICommand CancelCommand
      {
         get
         {
            // Built on first read and cached, so every later read returns the same command.
            if (cancelCommand == null)
            {
               cancelCommand = new AsyncCommand(async () =>
               {
                  await Navigation.PopModalAsync(animated: true);
                  // Runs only after the pop finishes. It passes ShareData as it stands then,
                  // including changes made through its public setter. A null callback is skipped.
                  OnCompleted?.Invoke(ShareData);
               });
            }
            return cancelCommand;
         }
      }
   }
}
