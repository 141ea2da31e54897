using System.IO;
using System.Net.Http;
using LiteDB;
using Xunit;

namespace CydeBex.Tests.App
{
    // Sign in, the sign-in link and sign out against the backend stand-in (issue 5: B1, A4, B4).
    public class AccountTests
    {
        [Fact]
        public void WrongPasswordFailsThenSignInAsksForTheFirstPool()
        {
            using (var session = new AppSession())
            {
                session.Start();

                var screen = session.SignIn("wrong-pass");
                Assert.Contains("== alert: Sign-in Failed ==", screen);
                session.Do("answer OK");

                screen = session.SignIn();
                Assert.Contains("== alert: Configure a Pool! ==", screen);
            }
        }

        [Fact]
        public void SignInLinkSignsInAfterTheConfirmDialog()
        {
            using (var session = new AppSession())
            {
                session.Api(HttpMethod.Post, "pools", new { type = "pool", name = "Lake", volume = 20000 });
                var link = $"poolmathapp://login?userId={AppSession.UserId}&authToken={session.IssuedToken()}";

                var screen = session.Start(link);
                Assert.Contains("A link is asking to sign you in to Pool Math. Continue?", screen);

                Assert.Contains("# Lake", session.Do("answer \"Sign In\""));
            }
        }

        [Fact]
        public void SignOutClearsCredentialsAndTheLocalDatabase()
        {
            using (var session = new AppSession())
            {
                session.StartWithPool();

                session.Do("drawer");
                Assert.Contains("Are you sure you want to Sign Out?", session.Do("tap \"Sign Out...\""));
                Assert.Contains("button \"Sign In\"", session.Do("answer Yes"));
                session.Quit();

                using (var db = new LiteDatabase(Path.Combine(session.DeviceFolder, "cache", "poolmath.litedb")))
                {
                    Assert.Empty(db.GetCollectionNames());
                }
                Assert.Contains("button \"Sign In\"", session.Start());
            }
        }
    }
}
