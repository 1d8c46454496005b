/*
 * Wraps a PanCardView card carousel of quotes: Quotes and SelectedIndex pass straight through to
 * the carousel's ItemsSource and SelectedIndex, each quote that appears is reported as seen to the
 * user action tracker, left and right swipes are logged as analytics interactions, and the
 * more-options button click is re-raised as OnQuoteBtnMoreClickedHandler.
 */
using System;
using System.Collections.ObjectModel;
using FFImageLoading.Svg.Forms;
using PanCardView;
using PanCardView.Processors;
using Sharpnado.Shadows;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities.Analytics;

namespace QuoteTest.Components.Quotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class QuotesCoverView : ContentView
    {
        public event System.EventHandler OnQuoteBtnMoreClickedHandler;

        public QuotesCoverView()
        {
            InitializeComponent();

            // Subscribed in the constructor, so seen-tracking applies to whatever source is later
            // assigned to Quotes.
            coverFlow.ItemAppeared += QuoteAppeared;
        }

        private void QuoteAppeared(PanCardView.CardsView view, PanCardView.EventArgs.ItemAppearedEventArgs args)
        {
            // Items that are not quotes become null here and are not tracked.
            var quote = args.Item as Scripts.Messages.Quote;

            if (quote != null)
            {
                Scripts.Utilities.Analytics.UserActionTracker.QuoteSeen(quote);
            }
        }

        public ObservableCollection<Scripts.Messages.Quote> Quotes
        {
            get
            {
                // Returns null if the carousel's source was set to anything other than an
                // ObservableCollection of quotes.
                return coverFlow.ItemsSource as ObservableCollection<Scripts.Messages.Quote>;
            }

            set
            {
                coverFlow.ItemsSource = value;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return coverFlow.SelectedIndex;
            }

            set
            {
                coverFlow.SelectedIndex = value;
            }
        }

        private void ItemSwipedHandler(PanCardView.CardsView view, PanCardView.EventArgs.ItemSwipedEventArgs args)
        {
            // Only left and right swipes are tracked; any other direction falls through without
            // logging.
            if (args.Direction == PanCardView.Enums.ItemSwipeDirection.Left)
            {
                UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Swipe, UserInteractionAnalyticTracking.InteractiveElement.SwipeQuoteLeft);
            }

            if (args.Direction == PanCardView.Enums.ItemSwipeDirection.Right)
            {
                UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Swipe, UserInteractionAnalyticTracking.InteractiveElement.SwipeQuoteRight);
            }
        }

        private async void OnQuoteBtnMoreClicked(object sender, System.EventArgs e)
        {
            // Forwards the original sender, so listeners get the clicked button rather than this
            // view.
            OnQuoteBtnMoreClickedHandler?.Invoke(sender, e);
        }
    }
}
