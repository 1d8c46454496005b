/*
 * Shows a subscribe prompt to users who have claimed a gift but are not premium, counting down the
 * gift's remaining time until it expires. UpdateView recomputes visibility and text from
 * UserModel's feature status once per second and whenever that status changes; tapping opens the
 * premium popup.
 */
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Payments;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class GoPremiumHeader : ContentView
	{
		public GoPremiumHeader()
		{
			InitializeComponent();

            // Both events share UpdateView, so the countdown refreshes every tick and visibility
            // follows feature-status changes.
            Ticker.Tick1Second += UpdateView;
            UserModel.Instance.FeatureStatsUpdated += UpdateView;

            // Sets the initial state so the header is correct before the first tick.
            UpdateView();
		}

        private void UpdateView()
        {
            IsVisible = !UserModel.Instance.FeatureStatus.premium && UserModel.Instance.FeatureStatus.giftClaimed;

            if (!IsVisible)
            {
                return;
            }

            var remainingTime = TimeUtil.GetRemainingTime(UserModel.Instance.FeatureStatus.giftTimestamp);
            // Zero or negative remaining time is treated as expired.
            if (remainingTime.TotalSeconds <= 0)
            {
                title.Text = "Your Gift Expired!";
                description.Text = "To continue to use all Reflect Premium features please subscribe.";
                icon.Source = "gift_icon.png";
            }
            else
            {
                title.Text = $"Gift expires in {TimeUtil.GetRemainingTimeFormatedString(UserModel.Instance.FeatureStatus.giftTimestamp)}";
                description.Text = "To continue to use all Reflect Premium features after gift expires please subscribe.";
                icon.Source = "gift_expired_icon.png";
            }
        }

        public async void OnGoToPremiumClicked(object sender, EventArgs eventArgs)
        {
            Utilities.AnimationUtils.ButtonClickAnimation(sender as View);

            await PopupManager.PushModalAsync(new GoPremiumPopup(PaymentModel.Instance.PaymentItems, GoPremiumReasons.GoPremiumHeader));
        }

        ~GoPremiumHeader()
        {
            // Removes the handlers the constructor attached.
            Ticker.Tick1Second -= UpdateView;
            UserModel.Instance.FeatureStatsUpdated -= UpdateView;
        }
    }
}
