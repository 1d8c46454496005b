/*
 * Builds a popup where the user styles a quote as an image and shares it. Assigning Quote passes
 * it to the embedded quote component, and the constructor fills the background picker and sets the
 * watermark option. Picking a background and flipping the two switches change that component
 * directly. The share button renders the component's content holder to an image, closes the popup,
 * shares the image, and then records the action for analytics and rewards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Image;
using QuoteTest.Scripts.Utilities.Share;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Quote = QuoteTest.Scripts.Messages.Quote;
using QuoteTest.Scripts.Models;

namespace QuoteTest.Components.Popups.Quotes.Share
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShareQuoteImagePopup
    {
        /// <summary>
        /// Write-only backing value; the share handler reads it again for tracking after the popup
        /// has closed.
        /// </summary>
        private Quote quote;

        public Quote Quote
        {
            set
            {
                quote = value;
                // Every assignment pushes the quote straight to the inner component and hides its
                // likes count.
                UpdateQuoteView();
            }
        }

        public ShareQuoteImagePopup()
        {
            InitializeComponent();
            InitializeBackgroundList();
            InitWatermark();
        }

        private void InitWatermark()
        {
            // The watermark holder is hidden unless the user's feature status is premium, so only
            // premium users get the watermark switch.
            if (!UserModel.Instance.FeatureStatus.premium)
            {
                // PAID
                WatermarkHolder.IsVisible = false;
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Children are laid out at the fixed design width and then scaled as a whole; with a
            // scale of 0.5 and a height of 800, layout gets a height of 1600, which the scale then
            // halves back to fit.
            var scale = ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);

            MainContent.Scale = scale;
        }

        private void UpdateQuoteView()
        {
            quoteComponent.Quote = quote;
            quoteComponent.LikesLabel.IsVisible = false;
        }

        /// <summary>
        /// Initializes the background list.
        /// </summary>
        private void InitializeBackgroundList()
        {
            // List order is the order shown in the picker; only the two liked images set
            // LikedQuoteStyle, and the color entries need those keys to exist as Color resources
            // for the lookup and cast to succeed.
            List<ShareBackgroundSource> items = new List<ShareBackgroundSource>();

            // QUOTE BACKGROUNDS
            items.Add(new ShareBackgroundSource(){ImageSource = "quote_bg_1.jpg", LikedQuoteStyle = false});
            items.Add(new ShareBackgroundSource(){ImageSource = "quote_bg_2.jpg", LikedQuoteStyle = false});
            items.Add(new ShareBackgroundSource(){ImageSource = "quote_bg_3.jpg", LikedQuoteStyle = false});
            items.Add(new ShareBackgroundSource(){ImageSource = "quote_bg_4.jpg", LikedQuoteStyle = false});
            items.Add(new ShareBackgroundSource(){ImageSource = "quote_bg_5.jpg", LikedQuoteStyle = false});
            items.Add(new ShareBackgroundSource(){ImageSource = "quote_bg_6.jpg", LikedQuoteStyle = false});
            items.Add(new ShareBackgroundSource(){ImageSource = "quote_bg_7.jpg", LikedQuoteStyle = false});

            // NOT_LIKED BACKGROUNDS
            items.Add(new ShareBackgroundSource(){ImageSource = "not_liked.jpg", LikedQuoteStyle = false});
            items.Add(new ShareBackgroundSource(){ImageSource = "not_liked_2.jpg", LikedQuoteStyle = false});

            // LIKED BACKGROUNDS
            items.Add(new ShareBackgroundSource(){ImageSource = "liked.jpg", LikedQuoteStyle = true});
            items.Add(new ShareBackgroundSource(){ImageSource = "liked_2.jpg", LikedQuoteStyle = true});

            // COLOR BACKGROUNDS
            items.Add(new ShareBackgroundSource(){BackgroundColor = (Color)Application.Current.Resources["ReflectPrimaryColor"], LikedQuoteStyle = false});
            items.Add(new ShareBackgroundSource(){BackgroundColor = (Color)Application.Current.Resources["ReflectPrimaryVariant"], LikedQuoteStyle = false});
            items.Add(new ShareBackgroundSource(){BackgroundColor = (Color)Application.Current.Resources["ReflectSecondaryColor"], LikedQuoteStyle = false});
            items.Add(new ShareBackgroundSource(){BackgroundColor = (Color)Application.Current.Resources["ReflectQuadroColor"], LikedQuoteStyle = false});

            backgroundList.ItemsSource = items;
        }

        public async void BtnShare_Clicked(object sender, EventArgs eventArgs)
        {
            UserInteractionAnalyticTracking.TrackInteraction(
                UserInteractionAnalyticTracking.Type.Tap,
                UserInteractionAnalyticTracking.InteractiveElement.ShareImage);
            
            // The image is captured before the popup is popped, while the quote view is still
            // presented.
            ImageSource image = ImageService.FromView(quoteComponent.ContentHolder);
            await PopupManager.PopModalAsync(false);

            await ShareService.ShareImage(image, null);
            
            // Tracking runs only after the share call returns; for an entry with no image source,
            // the conditional access passes null as the background name.
            UserActionTracker.ShareQuote(quote, false, quoteComponent.WatermarkVisible, quoteComponent.BackgroundImage.Source?.ToString());
            VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.ShareQuote);
        }

        private void Switch_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Runs on any switch property change, not only IsToggled; turning the switch on hides
            // the watermark.
            quoteComponent.WatermarkVisible = !WatermarkToggle.IsToggled;
        }

        public void OnSelectedBackground(object sender, ShareBackgroundSource source)
        {
            // A null selection is ignored.
            if (source != null)
            {
                // Both the image and the frame color are assigned on each selection, whichever of
                // the two the entry actually uses.
                quoteComponent.BackgroundImage.Source = source.ImageSource;
                quoteComponent.QuoteFrame.BackgroundColor = source.BackgroundColor;

                // The liked or not-liked styling follows the chosen background rather than the
                // quote's own state.
                if (source.LikedQuoteStyle)
                {
                    quoteComponent.UpdateAsLiked();
                }
                else
                {
                    quoteComponent.UpdateAsNotLiked();
                }
            }
        }

        private void ArtistDescriptionToggle_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Both flags are set from the same switch so the visible holder and the component's
            // hide flag never disagree.
            quoteComponent.AuthorOccupationHolder.IsVisible = AuthorDescriptionToggle.IsToggled;
            quoteComponent.HideAuthorOccupation = !AuthorDescriptionToggle.IsToggled;
        }
    }
}
