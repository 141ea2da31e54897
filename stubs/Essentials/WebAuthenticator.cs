// The stand-in device's Essentials: WebAuthenticator, a sign-in stand-in. The provider's sign-in
// page opens in the device's browser (recorded in StandInDevice.OpenedUrls) and the sign-in ends
// as if the user closed it: TaskCanceledException, never a token. Apple's native sign-in does not
// exist on Android. WebAuthenticatorCallbackActivity, the activity that receives the sign-in
// callback link, finishes once created.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using AndroidHost;

namespace Xamarin.Essentials
{
    public static class WebAuthenticator
    {
        public static Task<WebAuthenticatorResult> AuthenticateAsync(Uri url, Uri callbackUrl)
        {
            if (url == null)
            {
                throw new ArgumentNullException(nameof(url));
            }
            StandInDevice.RecordOpenedUrl(url.AbsoluteUri);
            return Task.FromException<WebAuthenticatorResult>(new TaskCanceledException("The user closed the sign-in page."));
        }
    }

    public static class AppleSignInAuthenticator
    {
        public static Task<WebAuthenticatorResult> AuthenticateAsync(Options options = null)
        {
            return Task.FromException<WebAuthenticatorResult>(new FeatureNotSupportedException("Apple sign-in is only on iOS 13 and later."));
        }

        public class Options
        {
            public bool IncludeFullNameScope { get; set; }

            public bool IncludeEmailScope { get; set; }
        }
    }

    public class WebAuthenticatorResult
    {
        public WebAuthenticatorResult()
        {
        }

        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>(StringComparer.Ordinal);

        public string AccessToken => Get("access_token");

        public void Put(string key, string value)
        {
            Properties[key] = value;
        }

        public string Get(string key)
        {
            return Properties.TryGetValue(key, out var value) ? value : null;
        }
    }

    public class WebAuthenticatorCallbackActivity : Android.App.Activity
    {
        protected override void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Finish();
        }
    }
}
