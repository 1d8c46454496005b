/*
 * Shows the animated logo while a stored user logs in, and signals when a fixed loading time is
 * over. PlayAnimation starts the animation and a 2200 ms timer. When that timer completes without
 * being cancelled, OnQuotesLoadedHandler is raised so the hosting page can continue. Each new
 * start cancels the previous timer through the shared cancellation source, and layout scales the
 * whole content from a fixed design width.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Login
{
    public partial class LoginLoading : ContentView
    {
        /// <summary>
        /// Raised once for each timer that is not cancelled, with this view as sender and null
        /// event args.
        /// </summary>
        public event EventHandler OnQuotesLoadedHandler;

        private static List<Quote> previewQuotes = new List<Quote>
        {
            new Quote{ author = "Thomas Jefferson", text = "In matters of style, swim with the current; in matters of principle, stand like a rock."},
            new Quote{ author = "Wallace D. Wattles", text = "You are not mentally developed by what you read, but by what you think about what you read."},
            new Quote{ author = "William Lloyd Garrison", text = "We may be personally defeated, but our principles never!"},
            new Quote{ author = "Immanuel Kant", text = "Act that your principle of action might safely be made a law for the whole world."},
            new Quote{ author = "Victor Hugo", text = "Change your opinions, keep to your principles; change your leaves, keep intact your roots."},
            new Quote{ author = "Thomas Paine", text = "An army of principles can penetrate where an army of soldiers cannot."},
            new Quote{ author = "Ralph Waldo Emerson", text = "The value of a principle is the number of things it will explain."},
            new Quote{ author = "Isaac D'Israeli", text = "The wisdom of the wise, and the experience of ages, may be preserved by quotation."},
            new Quote{ author = "Carl von Clausewitz", text = "Principles and rules are intended to provide a thinking man with a frame of reference."},
            new Quote{ author = "Abraham Lincoln", text = "Important principles may, and must, be inflexible."},
            new Quote{ author = "Emily Dickinson", text = "I know nothing in the world that has as much power as a word. Sometimes I write one, and I look at it, until it begins to shine."},
        };

        bool stopAnimation = false;

        public LoginLoading()
        {
            InitializeComponent();
        }

        public void PlayAnimation()
        {
            stopAnimation = false;
            // Plays at 1.3 times normal speed, which shortens the visible animation but not the
            // fixed 2200 ms timer started below.
            AnimationView.Speed = 1.3f;
            if (Device.RuntimePlatform == Device.Android)
            {
                // Only on Android is the image asset folder set here; other platforms keep
                // whatever the view already uses.
                AnimationView.ImageAssetsFolder = "LogoAnimation";
            }

            AnimationView.Play();
            OnAnimationStarted();
        }

        CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// This is async void, so callers cannot await it; its only output is the
        /// OnQuotesLoadedHandler event.
        /// </summary>
        async void OnAnimationStarted()
        {
            // Cancelling the previous source first means that calling PlayAnimation twice within
            // 2200 ms raises the event once, from the later call.
            _cancellationTokenSource?.Cancel();
            _cancellationTokenSource = new CancellationTokenSource();
            var token = _cancellationTokenSource.Token;

            try
            {
                await Task.Delay(2200, token);
				// A cancelled Task.Delay throws, which the catch ends with a return, so a cancelled
				// wait never reaches the Invoke below.
				if (token.IsCancellationRequested)
					return;
            }
            catch (Exception)
            {
                // Returning here keeps the exception from escaping an async void method, where no
                // caller could catch it.
                return;
            }


            OnQuotesLoadedHandler?.Invoke(this, null);
        }

        internal void StopAnimation()
        {
            stopAnimation = true;
        }

        public void OnFinished()
        {
            // Only reports an analytics event; it neither raises OnQuotesLoadedHandler nor changes
            // any state.
            AnalyticsTracker.SendEvent("LoginAnimationFinished");
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double scale = ViewUtility.CalculateScaleForWidth(width);
            // Children are laid out at the fixed design width and at height divided by scale, then
            // the holder is scaled back up; with scale 1.5 and height 900, the layout height is
            // 600, and scaling by 1.5 restores it to 900.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
            MainHolder.Scale = scale;
        }
    }
}
