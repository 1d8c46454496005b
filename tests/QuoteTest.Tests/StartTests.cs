/*
 * End-to-end tests that drive the app through AppHarness on a simulated phone: tapping, typing,
 * reading the screen and notifications, moving the activity through its lifecycle, and quitting.
 * They cover registering on first start and reusing the stored user on a later start, and securing
 * an account, logging out and restoring it. They also cover dropping a stored user id the server
 * does not know, ending and renewing the session across sleep and resume, and sending push tokens.
 * SentRequests listens to the runtime's HTTP diagnostic events and records each request's path,
 * status and body, so tests can check what actually went to the server.
 */
using System.Diagnostics;
using System.Reflection;
using Firebase.Messaging;
using QuoteTest.Components.Login;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Quotes;
using QuoteTest.Components.ReflectPrinciplesApp;
using QuoteTest.Droid;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Share;
using Xamarin.Forms;
using Xunit;

namespace QuoteTest.Tests
{
    /// <summary>
    /// xUnit runs tests in the same collection one at a time, which these tests need because they
    /// share Application.Current and UserModel.Instance.
    /// </summary>
    [Collection("app")]
    public class StartTests
    {
        [Fact]
        public void FirstStartRegistersAndSecondStartLogsTheSameUserIn()
        {
            // A new empty folder means the first start finds no stored user; the second start
            // reuses it to read back what the first start saved.
            var data = Directory.CreateTempSubdirectory("quotetest-").FullName;
            var phone = AppHarness.Start(data);
            Assert.IsType<LoginPage>(Application.Current.MainPage);

            phone.Tap("Continue");
            phone.Tap("Continue");
            phone.Tap("BtnNext");
            Assert.True(AppHarness.WaitFor(phone, () => Application.Current.MainPage is MainPage));
            var userId = UserModel.Instance.UserId;
            Assert.True(userId > 0);
            // The app's own files stay in its install's data folder.
            Assert.True(Directory.Exists(Path.Combine(data, "files", "appmechanics")));
            // The first app must quit before a second one starts on the same data folder.
            phone.Quit();

            phone = AppHarness.Start(data);
            Assert.True(AppHarness.WaitFor(phone, () => Application.Current.MainPage is MainPage));
            Assert.Equal(userId, UserModel.Instance.UserId);
            phone.Quit();
        }

        [Fact]
        public async Task SecureTheAccountLogOutAndRestoreIt()
        {
            // A new address on each run keeps securing from clashing with accounts left by earlier
            // runs.
            var email = Guid.NewGuid().ToString("N") + "@example.com";
            var phone = AppHarness.StartAfterTutorial();
            var userId = UserModel.Instance.UserId;
            phone.Tap("BtnSettings");
            phone.Tap("Not Secured");
            phone.Type("email " + email);
            // A short password is rejected on the screen before login can succeed.
            phone.Type("password short");
            phone.Tap("Login");
            Assert.Contains("Please enter valid password", phone.Screen());
            phone.Type("password secret123");
            phone.Tap("Login");
            Assert.True(AppHarness.WaitFor(phone, () => UserModel.Instance.IsAccountSecured));

            phone.Tap("Logout from this account");
            Assert.True(AppHarness.WaitFor(phone, () => Application.Current.MainPage is LoginPage && phone.Screen().Contains("Continue")));
            // Logging out resets both the in-memory id and the stored id to -1.
            Assert.Equal(-1, UserModel.Instance.UserId);
            Assert.Equal(-1, await UserModel.Instance.GetStoredUserId());
            // A signed-out user is still reminded to start.
            Assert.Contains("Start your journey!", phone.Notifications());

            phone.Tap("Continue");
            phone.Tap("Continue");
            phone.Tap("I already have secured account");
            Assert.Contains("Restore Account", phone.Screen());
            // The email is upper-cased, yet restoring must still find the account.
            phone.Type("email " + email.ToUpper());
            phone.Type("password secret124");
            phone.Tap("Login");
            Assert.True(AppHarness.WaitFor(phone, () => phone.Screen().Contains("Wrong credentials!")));
            phone.Type("password secret123");
            phone.Tap("Login");
            Assert.True(AppHarness.WaitFor(phone, () => Application.Current.MainPage is MainPage));
            Assert.Equal(userId, UserModel.Instance.UserId);
            Assert.Equal(userId, await UserModel.Instance.GetStoredUserId());
            phone.Quit();
        }

        [Fact]
        public async Task StoredUserTheServerDoesNotKnowIsForgottenAndRegistrationStarts()
        {
            var data = Directory.CreateTempSubdirectory("quotetest-").FullName;
            var phone = AppHarness.Start(data);
            // Stores an id that no registration produced, then quits so that the next start reads
            // it from this folder.
            PlayerPrefsUtil.AddLong("user_id", 987654321);
            phone.Quit();

            phone = AppHarness.Start(data);
            Assert.True(AppHarness.WaitFor(phone, () => phone.Screen().Contains("Continue")));
            Assert.IsType<LoginPage>(Application.Current.MainPage);
            Assert.Equal(-1, await UserModel.Instance.GetStoredUserId());
            phone.Quit();
        }

        [Fact]
        public void SleepEndsTheSessionOnceAndResumeOnANewDayLogsInAgain()
        {
            var phone = AppHarness.StartRegistered();
            var app = (App)Application.Current;
            var mainPage = Application.Current.MainPage;
            // Created after StartRegistered, so only requests from the steps below are counted.
            // The using statement unsubscribes at the end of the test.
            using var sent = new SentRequests();

            Background(phone);
            Background(phone);
            // Two same-day round trips must send exactly one logout. The main page stays the same
            // and no login is sent.
            var logout = Assert.Single(sent.To("/user/logout"));
            Assert.Equal(200, logout.Status);
            Assert.Contains("\"hadLoginBefore\":true", logout.Body);
            Assert.Same(mainPage, Application.Current.MainPage);
            Assert.Empty(sent.To("/login"));

            phone.Activity.PerformPause();
            phone.Activity.PerformStop();
            // Runs after PerformStop, so the app is already in the background when its private
            // time is moved back one day (24 * 3600 * 1000 = 86,400,000 ms), making the resume
            // count as a new day.
            typeof(App).GetField("lastTimeWentToBackground", BindingFlags.NonPublic | BindingFlags.Instance)
                .SetValue(app, TimeUtil.UtcNow() - 24 * 3600 * 1000);
            phone.Activity.PerformStart();
            phone.Activity.PerformResume();
            // A different MainPage instance shows that the relogin rebuilt the page.
            Assert.True(AppHarness.WaitFor(phone, () => Application.Current.MainPage is MainPage page && page != mainPage));
            Assert.Equal(200, Assert.Single(sent.To("/login")).Status);
            // After the relogin, a link opened in the foreground is shown at once, not kept for another relogin.
            phone.OpenLink(SettingsModel.Instance.DynamicSettings.QuoteShareUrl + ShareService.ConvertIdToHash(4));
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.FindOpenedPopup<QuotePreviewPopup>() != null));
            phone.Quit();
        }

        [Fact]
        public void PushTokenGoesWithTheLoginAndANewTokenIsSent()
        {
            // Subscribing before start is what captures the start's login request.
            using var sent = new SentRequests();
            var phone = AppHarness.StartRegistered();
            Assert.Contains("\"deviceToken\":\"" + Firebase.Iid.FirebaseInstanceId.Instance.Token + "\"", sent.To("/login").Single().Body);

            var service = (FirebaseMessagingService)Activator.CreateInstance(
                typeof(MainActivity).Assembly.GetType("QuoteTest.Droid.Scripts.RemoteNotifications.MyFireMessagingService"), true);
            service.OnNewToken("token-2");
            // Waits for one successful update carrying the new token; other update requests may
            // also be in the list.
            Assert.True(AppHarness.WaitFor(phone, () => sent.To("/user/update_token").Any(r => r.Body.Contains("token-2") && r.Status == 200)));
            // Every token update (a main-server call tries once more after a failure) went out for the user logged in.
            Assert.All(sent.To("/user/update_token"), r => Assert.Contains("\"userId\":" + UserModel.Instance.UserId + ",", r.Body));
            phone.Quit();
        }

        /// <summary>
        /// The app goes to the background (OnSleep) and comes back (OnResume) on the same day.
        /// </summary>
        static void Background(QuoteTestDevice.Phone phone)
        {
            // Settle after each half lets the app's sleep and resume handlers finish before the
            // next lifecycle step.
            phone.Activity.PerformPause();
            phone.Activity.PerformStop();
            phone.Settle();
            phone.Activity.PerformStart();
            phone.Activity.PerformResume();
            phone.Settle();
        }

        /// <summary>
        /// The app's HTTP requests as the runtime reports them: path, answer status and body.
        /// </summary>
        sealed class SentRequests : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>, IDisposable
        {
            /// <summary>
            /// Locked on every access because diagnostic callbacks can arrive on HTTP threads while
            /// the test reads the list.
            /// </summary>
            readonly List<(string Path, int Status, string Body)> requests = new List<(string, int, string)>();
            readonly List<IDisposable> subscriptions = new List<IDisposable>();

            /// <summary>
            /// AllListeners passes each existing and later-created listener to
            /// OnNext(DiagnosticListener).
            /// </summary>
            public SentRequests() => subscriptions.Add(DiagnosticListener.AllListeners.Subscribe(this));

            public List<(string Path, int Status, string Body)> To(string path)
            {
                lock (requests)
                    return requests.Where(r => r.Path == path).ToList();
            }

            public void OnNext(DiagnosticListener listener)
            {
                // Only HttpClient's listener is followed; the subscription is kept so Dispose can
                // end it.
                if (listener.Name == "HttpHandlerDiagnosticListener")
                    subscriptions.Add(listener.Subscribe(this));
            }

            public void OnNext(KeyValuePair<string, object> e)
            {
                // The Stop event fires when a request finishes. Its payload has Request and
                // Response properties, which are read by reflection.
                if (e.Key != "System.Net.Http.HttpRequestOut.Stop")
                    return;
                var request = (HttpRequestMessage)e.Value.GetType().GetProperty("Request").GetValue(e.Value);
                var response = (HttpResponseMessage)e.Value.GetType().GetProperty("Response").GetValue(e.Value);
                lock (requests)
                    requests.Add((request.RequestUri.AbsolutePath, (int?)response?.StatusCode ?? 0, request.Content?.ReadAsStringAsync().Result));
            }

            public void OnCompleted() { }

            public void OnError(Exception error) { }

            /// <summary>
            /// Ends both the AllListeners subscription and every HTTP listener subscription.
            /// </summary>
            public void Dispose() => subscriptions.ForEach(s => s.Dispose());
        }
    }
}
