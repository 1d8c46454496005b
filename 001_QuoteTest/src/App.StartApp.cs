/*
 * Resets the app to its login screen by initializing theming, closing popups and active tutorials,
 * and installing a new login page as MainPage. It then records the screen opening, starts server
 * event tracking and initializes the page on the main thread, reporting any exception to analytics
 * instead of throwing.
 */
using System;
using QuoteTest.Components.Login;
using QuoteTest.Components.Popups;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Themes;
using Xamarin.Forms;

namespace QuoteTest
{
    public partial class App : Application
    {
        /// <summary>
        /// Start the app by showing the login screen.
        /// </summary>
        public async void StartApp()
        {
            try
            {

                ThemeManager.Instance.Initialize();

                didLogin = true;

                PopupManager.CloseOnRelogin();
                TutorialModel.Instance.DisposeAllActiveTutorials();

                LoginPage loginPage = new LoginPage();
                MainPage = loginPage;

                UserInteractionAnalyticTracking.ScreenOpened(UserInteractionAnalyticTracking.ScreenType.Login);

                ServerEventTracker.Initialize();

                // Initialization runs only after the page is already installed as MainPage.
                await Device.InvokeOnMainThreadAsync(async () => await loginPage.Initialize());

            } catch (Exception error) {
                AnalyticsTracker.TrackError(error);
            }
        }
    }
}
