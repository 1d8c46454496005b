/*
 * Shows one quote's full text in a popup. The text colour and picture depend on whether the
 * playlist model reports the quote as liked, and the popup closes when the cancel button is tapped
 * or it is swiped.
 */
using FFImageLoading.Forms;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models.Playlists;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Quotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ExpandQuotePopup : PopupPage
	{
        public ExpandQuotePopup()
		{
			InitializeComponent();
		}

        /// <summary>
        /// Chains to the parameterless constructor so the XAML-defined Text and Image exist before
        /// they are filled.
        /// </summary>
        public ExpandQuotePopup(Quote quote) : this()
        {
            var liked = PlaylistsModel.Instance.IsLiked(quote);
            string color = liked ? "QuoteLikedTextColor" : "QuoteTextColor";
            this.Text.Text = quote.text;
            this.Text.SetDynamicResource(Label.TextColorProperty, color);

            if (liked)
            {
                this.Image.Source = "liked.png";
            }
            else
            {
                if (quote.id % 14 == 0)
                {
                    // For ids that are multiples of 14, this picks a picture from 1 to 7: id 28
                    // gives 28/14 = 2, then 2 % 7 + 1 = 3, so quote_bg_3.jpg.
                    var index = (int)(quote.id / 14) % 7 + 1;
                    this.Image.Source = $"quote_bg_{index}.jpg";
                }
                else
                {
                    this.Image.Source = "not_liked.jpg";
                }
            }
        }

        public async void OnBtnCancelClicked(object sender, System.EventArgs e)
		{
            await PopupManager.PopModalAsync(true);
		}

        /// <summary>
        /// Swiping closes the popup the same way the cancel button does, with animation.
        /// </summary>
        public async void OnSwiped(object sender, System.EventArgs e)
		{
			await PopupManager.PopModalAsync(true);
		}
    }
}
