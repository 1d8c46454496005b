/*
 * A header bar view that shows a title label with optional settings, notification-bell and upgrade
 * buttons. Three bindable booleans control which buttons appear: OnPropertyChanged catches each
 * change and updates the matching child view. The bell also needs an inbox timestamp above zero,
 * and the upgrade button is recomputed in UpdateTitle from login and premium state. Button taps
 * open the settings, inbox or payment popups, and title taps are passed on through the
 * OnTitleTapped event.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Popups.Inbox;
using QuoteTest.Components.Popups;
using QuoteTest.Scripts.Models;
using QuoteTest.Components.Popups.Settings;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities.Analytics;

namespace QuoteTest.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageTitle : ContentView
    {
       
        /// <summary>
        /// Settings defaults to shown and binds one-way. The bell and upgrade flags default to
        /// hidden and bind two-way.
        /// </summary>
        public static readonly BindableProperty IsSettingsVisibleProperty = BindableProperty.Create(nameof(IsSettingsVisible), typeof(bool), typeof(PageTitle), true, BindingMode.OneWay);
        public static BindableProperty IsNotificationBellVisibleProperty = BindableProperty.Create(nameof(IsNotificationBellVisible), typeof(bool), typeof(PageTitle), false, BindingMode.TwoWay);
        public static BindableProperty UpgradeButtonVisibleProperty = BindableProperty.Create(nameof(UpgradeButtonVisible), typeof(bool), typeof(PageTitle), false, BindingMode.TwoWay);

        public event EventHandler OnTitleTapped;

        public bool UpgradeButtonVisible
        {
            get
            {
                return (bool)GetValue(UpgradeButtonVisibleProperty);
            }
            set
            {
                SetValue(UpgradeButtonVisibleProperty, value);
            }
        }

        /// <summary>
        /// Reads and writes the label directly rather than through a bindable property, so it
        /// cannot be the target of a binding.
        /// </summary>
        public string PageTitleText
        {
            get
            {
                return PageTitleLabel.Text;
            }
            set
            {
                PageTitleLabel.Text = value;
            }
        }


        public double PageTitleWidthRequest
        {
            get
            {
                return PageTitleLabel.WidthRequest;
            }
            set
            {
                PageTitleLabel.WidthRequest = value;
            }
        }

        public PageTitle()
        {
            InitializeComponent();

            // Makes bindings declared in this view's XAML resolve against the control's own
            // properties.
            BindingContext = this;
            // At construction the upgrade flag still has its false default, so the button starts
            // hidden until the flag changes and this runs again.
            UpdateTitle();
        }

        public bool IsSettingsVisible
        {
            get
            {
                return (bool)GetValue(IsSettingsVisibleProperty);
            }
            set
            {
                SetValue(IsSettingsVisibleProperty, value);
            }
        }

        public bool IsNotificationBellVisible
        {
            get
            {
                return (bool)GetValue(IsNotificationBellVisibleProperty);
            }
            set
            {
                SetValue(IsNotificationBellVisibleProperty, value);
            }
        }

        public void UpdateTitle()
        {
            // Any exception while reading the login or user state is reported to analytics, and
            // the button keeps its previous visibility.
            try
            {
                // The button shows only when all three conditions hold. A logged-in, non-premium
                // user with the flag set sees it; a premium user never does, whatever the flag
                // says.
                UpgradeButton.IsVisible = LoginModel.Instance.IsLoggedIn && !UserModel.Instance.FeatureStatus.premium && UpgradeButtonVisible;
            }
            catch (Exception ex)
            {
                Scripts.Utilities.Analytics.AnalyticsTracker.TrackError(ex, null);
            }
        }

        private async void OnSettingsButtonClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.SettingsButton);
            AnimationUtils.ButtonClickAnimation(BtnSettings);
            await PopupManager.PushModalAsync(new SettingsPopup(), true);
        }

        private async void OnNotificationBellClicked(object sender, EventArgs e)
        {
            AnimationUtils.ButtonClickAnimation(NotificationHolder);
            await InboxPopup.Show();
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // The bell shows only when the flag is true and the inbox has a timestamp above zero.
            // This is checked only when the flag changes, not when the inbox updates.
            if (IsNotificationBellVisibleProperty.PropertyName.Equals(propertyName))
            {
                NotificationHolder.IsVisible = IsNotificationBellVisible && InboxModel.Instance.LastMessageTimestamp > 0;
            }
            else if (IsSettingsVisibleProperty.PropertyName.Equals(propertyName))
            {
                BtnSettings.IsVisible = IsSettingsVisible;
            }
            else if(UpgradeButtonVisibleProperty.PropertyName.Equals(propertyName))
            {
                UpdateTitle();
            }
        }

        private void TitleTapped(object sender, EventArgs e)
        {
            // Passes on the original sender and event args, so handlers see the tapped element
            // rather than this view.
            OnTitleTapped?.Invoke(sender, e);
        }

        private async void UpgradeButton_Clicked(object sender, EventArgs e)
        {
            // Tags the purchase flow with the header-button reason so the conversion can be
            // attributed to it.
            await PaymentConversionPopup.ShowWithTrialPriority(GoPremiumReason.HeaderUpgradeButton);
        }
    }
}
