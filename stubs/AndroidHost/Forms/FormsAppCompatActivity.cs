// Stand-in for Xamarin.Forms.Platform.Android.FormsAppCompatActivity: LoadApplication makes the
// app current and starts it on the stand-in device's headless platform; OnPause/OnResume send
// the app to sleep and back; the back button goes to the top modal page, then the main page,
// and finishes the activity when no page takes it.
using Xamarin.Forms;
using AndroidHost;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : global::AndroidX.AppCompat.App.AppCompatActivity
    {
        Application application;
        bool sleeping;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            HeadlessForms.LoadApplication(application);
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (application != null && !sleeping)
            {
                sleeping = true;
                application.SendSleep();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            if (application != null && sleeping)
            {
                sleeping = false;
                application.SendResume();
            }
        }

        public override void OnBackPressed()
        {
            var main = application?.MainPage;
            if (main != null)
            {
                var modals = main.Navigation.ModalStack;
                if (modals.Count > 0)
                {
                    if (!modals[modals.Count - 1].SendBackButtonPressed())
                    {
                        _ = main.Navigation.PopModalAsync();
                    }
                    return;
                }
                if (main.SendBackButtonPressed())
                {
                    return;
                }
            }
            base.OnBackPressed();
        }
    }
}
