/*
 * Shows a popup form that either secures the current account with an email and password or logs
 * into an existing account, depending on the constructor flag. The flag sets the labels in
 * Initialize and picks the path the button handler takes: secure mode checks email and password
 * length, login mode checks only the email. Each path disables the button while it awaits the user
 * or login model, then closes the popup on success or shows an error label. Layout moves content
 * below the iOS safe area and scales it to the screen width.
 */
using QuoteTest.Components.Popups.Elements;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using System;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SecureAccountPopup : PopupPage
    {
        Regex EmailRegex = new Regex("^([\\w\\.\\-]+)@([\\w\\-]+)((\\.(\\w){2,})+)$");
        bool isForSecure;
        Action loginCallback;
        public SecureAccountPopup(bool isForSecure = true, Action loginCallback = null)
        {
            InitializeComponent();
            this.isForSecure = isForSecure;
            this.loginCallback = loginCallback;
            Initialize();
        }

        void Initialize()
        {
            // Secure mode shows the length rule in black as a hint from the start; the handler
            // later reuses this label in red when validation fails.
            if (isForSecure)
            {
                passwordError.IsVisible = true;
                passwordError.Text = "Password must contain at least " + SettingsModel.Instance.DynamicSettings.minPasswordLength + " characters.";
                passwordError.TextColor = Color.Black;
                Login.Text = "Secure";
                Title.TitleText = "Secure Account";
            }
            else
            {
                Login.Text = "Login";
                Title.TitleText = "Restore Account";
            }
        }

        public bool ValidateEmail(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            return this.EmailRegex.IsMatch(value);
        }

        /// <summary>
        /// The minimum is read from dynamic settings on each call; with a minimum of 8, "abcdefg"
        /// (7 characters) fails.
        /// </summary>
        public bool ValidatePassword(string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            return value.Length >= SettingsModel.Instance.DynamicSettings.minPasswordLength;
        }

        async void Logic_Clicked(object sender, EventArgs e)
        {
            // Hidden first so that an error from an earlier attempt disappears once the input
            // passes.
            emailError.IsVisible = false;
            if (!ValidateEmail(email.Text))
            {
                emailError.IsVisible = true;
                emailError.Text = "Please enter valid email address";
                return;
            }
            if (isForSecure)
            {
                passwordError.IsVisible = false;
                if (!ValidatePassword(password.Text))
                {
                    passwordError.IsVisible = true;
                    passwordError.Text = "Please enter valid password. Password must contain at least " + SettingsModel.Instance.DynamicSettings.minPasswordLength + " characters.";
                    passwordError.TextColor = Color.Red;
                    return;
                }
                // Both paths lowercase the email before sending it.
                this.Secure(email.Text.ToLower(), password.Text);
            }
            else this.LoginWithEmail(email.Text.ToLower(), password.Text);
        }

        async void Secure(string email, string password)
        {
            // Disabled so that repeated taps cannot start a second request while this one is
            // awaited.
            this.Login.IsEnabled = false;
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.SecureAccount);
            SecureAccountResponse response = await UserModel.Instance.SecureAccount(email, password);
            if (response == null)
                return;
            if (response.success)
            {
                // The popup is closed before the success toast is pushed, so the toast is not
                // shown over the form.
                await PopupManager.PopModalAsync(true);
                await PopupManager.PushModalAsync(Toast.Success("Account secured!"), true);
            }
            else
            {
                serverError.IsVisible = true;
                serverError.Text = response.error;
            }
            this.Login.IsEnabled = true;
        }

        async void LoginWithEmail(string email, string password)
        {
            this.Login.IsEnabled = false;
            // Success is judged by comparing the user id before and after the login call; an
            // unchanged id is treated as wrong credentials.
            long currentUserId = UserModel.Instance.UserId;
            await LoginModel.Instance.LoginWithEmail(email, password);
            if (currentUserId != UserModel.Instance.UserId)
            {
                await PopupManager.PopModalAsync(true);
                // The caller's callback runs after the popup is closed and before the app-level
                // login.
                loginCallback?.Invoke();
                ((App)Xamarin.Forms.Application.Current).Login();
            }
            else
            {
                serverError.Text = "Wrong credentials!";
                serverError.IsVisible = true;
                serverError.TextColor = Color.Red;
                this.Login.IsEnabled = true;
            }
            return;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // On iOS, the area moves down by the top inset and shrinks by both insets; with a top
            // of 44 and a bottom of 34, y grows by 44 and height drops by 78.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Thickness safeAreaInsets = On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();
                y += safeAreaInsets.Top;
                height -= (safeAreaInsets.Bottom + safeAreaInsets.Top);
            }
            double scale = ViewUtility.CalculateScaleForWidth(width);
            // Children are laid out at the fixed design width, then scaled by the factor computed
            // from the real width.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            MainHolder.ScaleX = scale;
            ContentHolder.ScaleY = scale;
            this.Login.ScaleY = scale;
        }
    }
}
