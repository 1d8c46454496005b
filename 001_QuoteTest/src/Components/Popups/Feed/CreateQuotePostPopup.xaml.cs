/*
 * Shows a popup where the user writes a reflection on a quote and posts it to the feed. Show opens
 * it only after the feed feature check passes. The post button is enabled only while the
 * reflection has non-whitespace text, and posting sends the quote id with the trimmed reflection
 * before the popup closes.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Payments;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Feed
{
    public partial class CreateQuotePostPopup : RPopup
    {
        private Quote quote;
        
        public CreateQuotePostPopup(Quote quote)
        {
            InitializeComponent();
            this.quote = quote;
            QuoteText.Text = quote.text;
            UpdateBtnPost();
        }

        public static async Task Show(Quote quote)
        {
            // When canUse is false, no popup is pushed and the task just completes.
            bool canUse = await ProgressionUtil.CanUseFeature(FeatureId.Feed, GoPremiumReason.Feed);
            if (canUse)
            {
                await PopupManager.PushModalAsync(new CreateQuotePostPopup(quote), true);
            }
        }

        public void OnQuoteTextChanged(object sender, EventArgs e)
        {
            UpdateBtnPost();
        }

        private void UpdateBtnPost()
        {
            // Whitespace-only input such as "  " trims to empty, so the button stays disabled.
            BtnPost.IsEnabled = !string.IsNullOrEmpty(QuoteReflection.Text) && !string.IsNullOrEmpty(QuoteReflection.Text.Trim());
        }
        
        private async void BtnPost_Clicked(object sender, EventArgs e)
        {
            // Disabling the button first stops further taps from starting another post while the
            // request is awaited.
            BtnPost.IsEnabled = false;
            await FeedModel.Instance.CreateQuotePost(quote.id, QuoteReflection.Text.Trim());
            await PopupManager.RemovePageAsync(this, true);
        }
    }
}
