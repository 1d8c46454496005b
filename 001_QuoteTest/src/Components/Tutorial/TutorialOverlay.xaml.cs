/*
 * Shows a modal popup that dims the screen except for a highlighted rectangle, with an optional
 * tooltip and a fading tap-to-continue label, and reports the user's progress through one
 * callback. The static ShowHighlight methods build an instance through a chain of constructors and
 * push it with PopupManager, and MoveHighlight reuses an open instance for the next step. A click
 * on the background or the highlight either removes the page or runs the callback. OnDisappearing
 * runs the callback on every close except one marked by OnCloseOnRelogin, and LayoutChildren
 * repeats its per-step visual setup once after each construction or move.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Tutorial
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TutorialOverlay : RPopup
    {
        /// <summary>
        /// Defaults to true, but both ShowHighlight methods set it. When a background click does
        /// not close the overlay, this decides whether the click runs the callback instead.
        /// </summary>
        private bool executeCallbackOnBackgroundClicked = true;

        private Action onHighlightClicked;
        private View view;

        /// <summary>
        /// Read by OnHighlightedAreaClicked to decide whether a tap on the highlight removes the
        /// page.
        /// </summary>
        private bool closeOnHighlightedAreaClicked;

        /// <summary>
        /// Set only by OnCloseOnRelogin, so that OnDisappearing skips the callback for that close.
        /// </summary>
        private bool isForceClosed;

        private bool tapToContinueVisible;

        private Thickness highlightCornerRadius;

        /// <summary>
        /// Cleared by MoveHighlight, so the next layout pass runs the one-time setup in
        /// LayoutChildren again.
        /// </summary>
        private bool initializedLayout;

        /// <summary>
        /// Stays false unless the walkthrough variant of ShowHighlight sets it, so every other
        /// overlay ignores the back button.
        /// </summary>
        private bool closeOnBackButton;

        public TutorialOverlay()
        {
            InitializeComponent();
            // Scales the label's XAML font size once per instance. For example, 14 with a scale of
            // 1.2 becomes 16.8.
            TapToContinue.FontSize = TapToContinue.FontSize * ViewUtility.GetFontScale();
        }

        TutorialOverlay(Rectangle frame, Thickness highlightCornerRadius, Action onHighlightClicked = null) : this()
        {
            this.onHighlightClicked = onHighlightClicked;
            // Stored before UpdateHighlightLayout runs, because that method reads
            // highlightCornerRadius.
            this.highlightCornerRadius = highlightCornerRadius;
            UpdateHighlightLayout(frame);
        }

        void UpdateHighlightLayout(Rectangle frame)
        {
            highlight.IsVisible = true;

            // If building the highlight shape throws, the error is reported, the highlight is
            // hidden through its opacity, and background clicks are set to close the page.
            try
            {
                this.CustomHighlighter.RectangleInfo = new HighlightRectangleInfo(highlightCornerRadius, frame);
            }
            catch (Exception ex)
            {
                AnalyticsTracker.TrackError(ex);
                highlight.Opacity = 0;
                CloseWhenBackgroundIsClicked = true;
            }
        }

        TutorialOverlay(Rectangle frame, Thickness highlightCornerRadius, TooltipData tooltipData, Action onHighlightClicked = null) : this(frame, highlightCornerRadius, onHighlightClicked)
        {
            TooltipComponent.IsVisible = true;
            TooltipComponent.TooltipData = tooltipData;
        }

        /// <summary>
        /// With closing turned off and executeCallbackOnBackgroundClicked set, the callback runs
        /// while the overlay stays open. It runs again from OnDisappearing when the overlay later
        /// closes, unless that close is forced.
        /// </summary>
        async void OnBackgroundClicked(object sender, EventArgs args)
        {
            if (CloseWhenBackgroundIsClicked)
            {
                await PopupManager.RemovePageAsync(this, true);
            }
            else if (executeCallbackOnBackgroundClicked)
            {
                onHighlightClicked?.Invoke();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // This covers background and highlight taps and the back button alike, so the callback
            // runs after any close of this page.
            if (!isForceClosed)
            {
                onHighlightClicked?.Invoke();
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);

            if (!initializedLayout)
            {
                initializedLayout = true;

                if (tapToContinueVisible)
                {
                    TapToContinue.IsVisible = true;
                    TapToContinue.Opacity = 0;
                    // Fades the label from 0 to 1 over 2000 ms. The task is not awaited, so the
                    // layout pass continues at once.
                    TapToContinue.FadeTo(1, 2000, Easing.SinOut);
                }

                TooltipComponent.Opacity = 1; // In case we are switching highlights
                TooltipComponent.ForceLayout();
            }

            // Runs on every layout pass, unlike the guarded block above.
            highlight.ForceLayout();
        }

        /// <param name="inputTransparent">If true, then children views can still be interacted with and paging will not work inside this page (as with default popup)</param>
        public static Task ShowHighlight
            (
                Rectangle frame,
                TooltipData tooltipData,
                Action onHighlightedClicked = null,
                bool animateClickHighlight = true,
                bool closeWhenClickedOnBackground = false,
                bool closeOnHighlightedClicked = true,
                bool tapToContinueLabelVisible = true,
                bool executeCallbackOnBackgroundClicked = false,
                Thickness? rectangleInfo = null,
                bool inputTransparent = false
            )
        {
            // A null rectangleInfo gives a Thickness of 0 on all sides. The initializer values are
            // applied after the constructor chain, so this CloseWhenBackgroundIsClicked replaces
            // any value set by the failure path of UpdateHighlightLayout.
            TutorialOverlay tutorialOverlayPage = new TutorialOverlay(frame, rectangleInfo ?? new Thickness(), tooltipData, onHighlightedClicked)
            {
                CloseWhenBackgroundIsClicked = closeWhenClickedOnBackground,
                closeOnHighlightedAreaClicked = closeOnHighlightedClicked,
                tapToContinueVisible = tapToContinueLabelVisible,
                executeCallbackOnBackgroundClicked = executeCallbackOnBackgroundClicked,
                InputTransparent = inputTransparent
            };

            return PopupManager.PushModalAsync(tutorialOverlayPage, true);
        }

        /// <summary>
        /// Variant used by the habit walkthrough. A tap on the highlight (canCloseOnTap), on the
        /// background (canClose) or the back button (canSkipOnBackButton) closes the overlay, which
        /// then runs afterCallback; the tooltip's HasFooter shows the tap hint. This overlay has no
        /// close or skip button, so showCloseButton and canSkip change nothing.
        /// </summary>
        public static Task ShowHighlight(Rectangle targetRectangle, TooltipData tooltipData, Action afterCallback,
            bool showCloseButton, bool canCloseOnTap, bool canClose, bool canSkip, bool canSkipOnBackButton, Thickness radius)
        {
            TutorialOverlay tutorialOverlayPage = new TutorialOverlay(targetRectangle, radius, tooltipData, afterCallback)
            {
                CloseWhenBackgroundIsClicked = canClose,
                closeOnHighlightedAreaClicked = canCloseOnTap,
                tapToContinueVisible = tooltipData.HasFooter,
                executeCallbackOnBackgroundClicked = false,
                closeOnBackButton = canSkipOnBackButton
            };

            return PopupManager.PushModalAsync(tutorialOverlayPage, true);
        }

        public void MoveHighlight(Rectangle frame, TooltipData tooltipData, Action onHighlightedClicked = null, bool closeWhenHighlightedClicked = true, bool closeWhenBackgroundIsClicked = true, bool tapToContinueLabelVisible = true, Thickness? cornerRadius = null)
        {
            closeOnHighlightedAreaClicked = closeWhenHighlightedClicked;

            // A null cornerRadius keeps the radius of the previous step.
            if (cornerRadius != null)
            {
                highlightCornerRadius = cornerRadius.Value;
            }

            tapToContinueVisible = tapToContinueLabelVisible;
            onHighlightClicked = onHighlightedClicked;

            TooltipComponent.TooltipData = tooltipData;

            initializedLayout = false; // Layout method will be called if presented with new tooltip component or highlight

            // Called after the new radius is stored, so the highlight uses it.
            // CloseWhenBackgroundIsClicked is assigned afterwards, which replaces any fallback set
            // on failure.
            UpdateHighlightLayout(frame);

            CloseWhenBackgroundIsClicked = closeWhenBackgroundIsClicked;

            ForceLayout();
        }

        /// <summary>
        /// Removing the page leads to OnDisappearing, which then runs the callback.
        /// </summary>
        void OnHighlightedAreaClicked(object sender, EventArgs e)
        {
            if (closeOnHighlightedAreaClicked)
            {
                PopupManager.RemovePageAsync(this, true);
            }
        }

        public override void OnCloseOnRelogin()
        {
            base.OnCloseOnRelogin();

            // OnDisappearing checks this flag and skips the callback when it is set.
            isForceClosed = true;
        }

        /// <summary>
        /// The back button closes the overlay only when the walkthrough variant allowed it.
        /// </summary>
        public override bool CloseOnBackButtonPressed()
        {
            return closeOnBackButton;
        }
    }
}
