/*
 * Shows a live event's image, name and description in a tappable view, with a remaining-time label
 * refreshed from Ticker.Tick1Second and hidden once the end timestamp has passed. Setting
 * LiveEventWrapper fills the view and subscribes to the ticker. OnParentSet and the finalizer
 * unsubscribe, and OnParentSet resubscribes only while there is both a parent and a wrapper.
 */
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models.LiveEvents;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Utilities;
using System;
using Xamarin.Forms;

namespace QuoteTest.Components.Playlists
{
    public partial class LiveEventRenderer : ContentView
    {
        LiveEventWrapper liveEventWrapper;

        public LiveEventRenderer()
        {
            InitializeComponent();
        }

        public LiveEventWrapper LiveEventWrapper
        {
            get => liveEventWrapper;
            set
            {
                liveEventWrapper = value;
                UpdateView();

                // Removing before adding keeps exactly one subscription however often the wrapper
                // is set, because removing an absent handler does nothing.
                Ticker.Tick1Second -= RefreshTimestamp;
                Ticker.Tick1Second += RefreshTimestamp;
            }
        }

        void UpdateView()
        {
            if (liveEventWrapper == null) return;

            backgroundImage.Source = liveEventWrapper.ImageSource;
            EventTitle.Text = liveEventWrapper.Name;
            EventDescription.Text = liveEventWrapper.Description;

            // Runs now so the countdown is correct at once instead of waiting for the next tick.
            RefreshTimestamp();
        }

        void RefreshTimestamp()
        {
            // A remaining time of zero or less, such as an end timestamp already past, hides the
            // countdown group.
            if (liveEventWrapper == null
                 || TimeUtil.GetRemainingTime(liveEventWrapper.EndTimestamp).TotalMilliseconds <= 0)
            {
                TimeGroup.IsVisible = false;
                return;
            }

            TimeGroup.IsVisible = true;

            LabelRefreshTimestamp.Text = TimeUtil.GetRemainingTimeFormatedString(liveEventWrapper.EndTimestamp);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();

            // Detaching from a parent drops the subscription, so a removed view stops refreshing.
            Ticker.Tick1Second -= RefreshTimestamp;
            if (Parent != null && liveEventWrapper != null)
                Ticker.Tick1Second += RefreshTimestamp;
        }

        ~LiveEventRenderer()
        {
            Ticker.Tick1Second -= RefreshTimestamp;
        }

        private async void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            AnimationUtils.ButtonClickAnimation(MainHolder);

            await PlaylistUtil.OpenPopup(liveEventWrapper.PlaylistId);
        }
    }
}
