/*
 * Runs app start-up, from fetching settings to either an automatic login or the first-run
 * registration flow, and then replaces the main page with MainPage. Initialize loads settings with
 * retries, requests prices, points the REST service at the main server and checks the minimum
 * build. A stored user id starts the loading animation and a login; without one, or after a failed
 * login, the registration view is shown. Every path ends in MoveToHomeScreenIfPossible, which
 * needs both a logged-in user and loginAnimationFinished before it switches pages.
 */
using Microsoft.AppCenter.Crashes;
using QuoteTest.Components.ReflectPrinciplesApp;
using QuoteTest.Scripts;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Models;
using System;
using System.Globalization;
using System.Threading.Tasks;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Components.Login
{
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// This is the second condition for leaving this page, besides being logged in; it is
        /// cleared when registration is shown and set by registration or by OnLoginLoadedFinished.
        /// </summary>
        bool loginAnimationFinished;
        /// <summary>
        /// Set on the first OnFtueFlowFinished call and never cleared in this class, so every later
        /// call returns at once.
        /// </summary>
        bool isRegistrating = false;

        public LoginPage()
        {
            InitializeComponent();
        }

        ~LoginPage()
        {
            try
            {
                // The handler is removed only while FtueFlow reports not loaded; any exception is
                // sent to analytics rather than thrown from the finalizer.
                if (!FtueFlow.IsLoaded)
                {
                    var registrationFlow = FtueFlow.Content as RegistrationFlow;
                    if (registrationFlow != null)
                    {
                        registrationFlow.OnFinished -= OnFtueFlowFinished;
                    }
                }
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e);
            }
        }

        public async Task Initialize()
        {
            AnalyticsTracker.SendEvent("StartedFetchingDyanmicSettings");

            // After three failed calls retryCount reaches 0, so a fourth null result shows the
            // alert and restarts login.
            int retryCount = 3;
            while (true)
            {
                await SettingsModel.Instance.Initialize();
                if (SettingsModel.Instance.AppSettings == null && retryCount == 0)
                {
                    await DisplayAlert("Alert", "It seems that there is problem with internet connection. Please try again.", "Ok");
                    Application.Current.Relogin();
                    return;
                }

                if (SettingsModel.Instance.AppSettings != null)
                {
                    break;
                }

                retryCount--;
            }

            PaymentModel.Instance.RequestPrices(SettingsModel.Instance.DynamicSettings.PaymentOffers);

            AnalyticsTracker.SendEvent("LoginToMainServerStarted");
            RestService.InitMainServer(SettingsModel.Instance.DynamicSettings.mainServerAddress);

            // namual check for In App updates
            try
            {
                // A build string that fails to parse throws, the catch reports it to crash
                // tracking, and start-up continues as if no update were needed.
                int currentBuild = int.Parse(VersionTracking.CurrentBuild, CultureInfo.InvariantCulture);
                if (currentBuild < SettingsModel.Instance.DynamicSettings.minimumBuildNumber)
                {
                    await DisplayAlert("New Update", "Please update application to use fully new features. Thanks.", "Update");
                    await Launcher.OpenAsync(new Uri(SettingsModel.Instance.DynamicSettings.appUpdateUrl));
                    return;
                }
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }


            long userId = await UserModel.Instance.GetStoredUserId();
            // -1 means no user id is stored, which sends the user to registration instead of
            // login.
            if (userId != -1)
            {
                SetupLoginInProcess();

                string userName = await UserModel.Instance.GetStoredUsername();
                int resultModel = await LoginModel.Instance.Login(userName, userId);
                if (LoginModel.Instance.IsLoggedIn)
                {
                    MoveToHomeScreenIfPossible();
                }
                else
                {
                    // we have storedUserId but couldn't connecto main server
                    if (resultModel == 3)
                    {
                        await DisplayAlert("Alert", "It seems that there is problem with the server. Please try again", "Ok");
                        Application.Current.Relogin();
                        return;
                    }

                    // Any other failed login falls back to registration, and clearing the flag
                    // means only registration's completion can allow the move to MainPage.
                    loginAnimationFinished = false;
                    LoadingLogin.StopAnimation();
                    SetupRegistration();
                }
            }
            else
            {
                AnalyticsTracker.SendEvent("StartingRegistrationFlow", "theme", Application.Current.RequestedTheme.ToString());
                loginAnimationFinished = false;
                SetupRegistration();
            }
        }

        void SetupRegistration()
        {
            LoadingLogin.IsVisible = false;
            FtueFlow.IsVisible = true;
            if (!FtueFlow.IsLoaded)
                FtueFlow.LoadView();

            var registrationFlow = FtueFlow.Content as RegistrationFlow;
            // Removing the handler before adding it keeps a single subscription even if
            // SetupRegistration runs more than once on the same flow.
            registrationFlow.OnFinished -= OnFtueFlowFinished;
            registrationFlow.OnFinished += OnFtueFlowFinished;
            registrationFlow.Start();
        }

        public async void OnFtueFlowFinished(object sender, EventArgs eventArgs)
        {
            if (isRegistrating)
                return;

            isRegistrating = true;
            var registrationFlow = FtueFlow.Content as RegistrationFlow;
            // Unsubscribing before the await stops further OnFinished events from reaching this
            // handler while registration is in progress.
            registrationFlow.OnFinished -= OnFtueFlowFinished;
            try
            {
                await LoginModel.Instance.Register(registrationFlow.FtueData);
            }
            catch (Exception e)
            {
                // A registration error is only logged; the IsLoggedIn check below then chooses
                // between the server alert and moving on.
                AnalyticsTracker.TrackError(e);
            }

            if (!LoginModel.Instance.IsLoggedIn)
            {
                await DisplayAlert("Alert", "It seems that there is problem with the server. Please try again", "Ok");
                Application.Current.Relogin();
                return;
            }

            // Registration does not wait for the loading animation, so the flag is set directly
            // here.
            loginAnimationFinished = true;
            MoveToHomeScreenIfPossible();
        }

        void SetupLoginInProcess()
        {
            LoadingLogin.IsVisible = true;
            LoadingLogin.Opacity = 1;
            LoadingLogin.PlayAnimation();
        }

        void OnLoginLoadedFinished(Object sender, EventArgs args)
        {
            loginAnimationFinished = true;
            MoveToHomeScreenIfPossible();
        }

        void MoveToHomeScreenIfPossible()
        {
            // This guard stops a second page switch when another path calls this method after
            // MainPage is already set.
            if (Application.Current.MainPage is MainPage)
            {
                return;
            }

            if (LoginModel.Instance.IsLoggedIn && loginAnimationFinished == true)
            {
                var mainPage = new MainPage();
                Application.Current.MainPage = mainPage;
                mainPage.NavigateTo(0);
            }
        }
    }
}
