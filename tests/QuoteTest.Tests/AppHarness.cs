using Microsoft.AspNetCore.Builder;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Habits;
using QuoteTest.Components.Tutorial;
using QuoteTest.Scripts.Models;
using QuoteTestDevice;
using Xamarin.Forms;
using Xunit;

namespace QuoteTest.Tests
{
    /// <summary>
    /// Every test runs in this one collection: the app's state (Application.Current, the models' singletons,
    /// the main loop) is process-wide, as on a phone.
    /// </summary>
    [CollectionDefinition("app", DisableParallelization = true)]
    public class AppCollection : ICollectionFixture<ServerFixture>
    {
    }

    /// <summary>
    /// The server stand-in, in this process on a free port of 127.0.0.1; the app reads its address from QUOTETEST_SERVER.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        public readonly WebApplication Server;

        public ServerFixture()
        {
            Server = QuoteTestServer.Program.Start(0);
            Environment.SetEnvironmentVariable("QUOTETEST_SERVER", Server.Urls.First());
        }

        public void Dispose() => Server.StopAsync().Wait();
    }

    /// <summary>
    /// Starts the program as the device does: MainActivity on the phone stand-in, with its own data folder.
    /// </summary>
    public static class AppHarness
    {
        public static Phone Start(string dataFolder = null)
        {
            dataFolder ??= Directory.CreateTempSubdirectory("quotetest-").FullName;
            Environment.SetEnvironmentVariable("QUOTETEST_DATA", dataFolder);
            // As the app does on a relogin: tutorials left by an earlier start in this process stop polling.
            TutorialModel.Instance.DisposeAllActiveTutorials();
            var phone = new Phone();
            phone.Start();
            return phone;
        }

        /// <summary>
        /// A new user goes through the first-run carousel and lands on MainPage.
        /// </summary>
        public static Phone StartRegistered(string dataFolder = null)
        {
            var phone = Start(dataFolder);
            phone.Tap("Continue");
            phone.Tap("Continue");
            phone.Tap("BtnNext");
            OnMainPage(phone);
            return phone;
        }

        /// <summary>
        /// A new user on MainPage once the first-session tutorial has put up its overlay, so the popups opened next lie above it.
        /// </summary>
        public static Phone StartUnderTutorial(string dataFolder = null)
        {
            var phone = StartRegistered(dataFolder);
            WaitFor(phone, () => PopupManager.FindOpenedPopup<TutorialOverlay>() != null, 5);
            return phone;
        }

        /// <summary>
        /// A new user who has been through the first-session tutorial steps named (all of them when none is), as their
        /// last screens report them, and starts the app again on MainPage.
        /// </summary>
        public static Phone StartAfterTutorial(string dataFolder = null, params TutorialStepType[] finished)
        {
            dataFolder ??= Directory.CreateTempSubdirectory("quotetest-").FullName;
            var phone = StartRegistered(dataFolder);
            TutorialModel.Instance.DisposeAllActiveTutorials();
            foreach (var step in finished.Length > 0 ? finished : Enum.GetValues<TutorialStepType>())
                TutorialModel.Instance.CompleteTutorialStep(step);
            phone.Wait(1);
            phone.Quit();
            phone = Start(dataFolder);
            OnMainPage(phone);
            phone.Wait(1);
            return phone;
        }

        /// <summary>
        /// The started app's own login has reached MainPage with its user; fails with the screen when it does not.
        /// </summary>
        static void OnMainPage(Phone phone)
        {
            if (!WaitFor(phone, () => Application.Current.MainPage is Components.ReflectPrinciplesApp.MainPage && UserModel.Instance.UserId > 0, 30))
                Assert.Fail(phone.Screen());
        }

        /// <summary>
        /// The popup of that type once it is open; fails with the screen when it does not open.
        /// </summary>
        public static T Opened<T>(Phone phone) where T : Rg.Plugins.Popup.Pages.PopupPage
        {
            if (!WaitFor(phone, () => PopupManager.FindOpenedPopup<T>() != null))
                Assert.Fail(phone.Screen());
            return PopupManager.FindOpenedPopup<T>();
        }

        /// <summary>
        /// The streak popup after a habit's first completion of the day takes a tap once it has slid in.
        /// </summary>
        public static void CloseStreakPopup(Phone phone)
        {
            Assert.True(WaitFor(phone, () => PopupManager.TopPopup is CompletedHabitStreakPopup popup && !((View)popup.FindByName("MainHolder")).InputTransparent));
            phone.Tap("Keep it up tomorrow!");
            Assert.True(WaitFor(phone, () => PopupManager.FindOpenedPopup<CompletedHabitStreakPopup>() == null));
        }

        /// <summary>
        /// The app's own task, run to its end while the phone's main loop turns.
        /// </summary>
        public static T Done<T>(Phone phone, Task<T> task)
        {
            Assert.True(WaitFor(phone, () => task.IsCompleted));
            return task.Result;
        }

        public static void Done(Phone phone, Task task) => Assert.True(WaitFor(phone, () => task.IsCompleted));

        /// <summary>
        /// Every element of type T in the tree under root, root first.
        /// </summary>
        public static IEnumerable<T> All<T>(Element root) where T : Element =>
            (root is T hit ? new[] { hit } : Enumerable.Empty<T>()).Concat(root.LogicalChildren.SelectMany(All<T>));

        /// <summary>
        /// Pumps the main loop until the condition holds, at most ten seconds.
        /// </summary>
        public static bool WaitFor(Phone phone, Func<bool> condition, double seconds = 10)
        {
            for (var waited = 0.0; waited < seconds; waited += 0.2)
            {
                if (condition())
                    return true;
                phone.Wait(0.2);
            }
            return condition();
        }
    }
}
