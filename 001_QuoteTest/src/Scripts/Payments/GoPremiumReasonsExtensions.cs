/*
 * Turns premium-upsell reasons into user-facing text and sends clicks on locked content to either
 * a toast or a payment popup. Two reason enums feed in. GoPremiumReasons values are first mapped
 * by name onto GoPremiumReason, so both share one set of texts and one click counter. Carousel
 * items reuse the tooltip text of the same-named reason. GoPremiumHelper keeps a per-reason click
 * count in static state for the life of the process, and on each click it decides whether the full
 * popup appears.
 */
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Utilities.Analytics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Payments
{
    public static class GoPremiumReasonsExtensions
    {
        public static string GetTooltipDescription(this GoPremiumReason reason)
        {
            // The default label sits first, but C# still checks every case label, so any reason
            // not listed below, Content included, gets the generic text.
            switch (reason)
            {
                default:
                    return "To unlock full access for all the features please subscribe.";
                case GoPremiumReason.AddQuoteFromCamera:
                case GoPremiumReason.AddQuote:
                case GoPremiumReason.AddQuoteFromGallery:
                    return "To unlock unlimited storage for adding quotes/notes/excerpts please subscribe.";
                case GoPremiumReason.AddToActive:
                    return "You can have only one active playlist. Go Premium and unlock possibility to have multiple active playlist used as source for reminders.";
                case GoPremiumReason.SavePlaylist:
                    return "Go Premium to save playlists that you discover.";
                case GoPremiumReason.ArtistsRadio:
                    return "Go Premium and find what others had to say about your new Mentors favorite topics.";
                case GoPremiumReason.LikeQuote:
                    return "Go Premium to unlock unlimited storage for your liked quotes.";
                case GoPremiumReason.Search:
                    return "To enable full search results please subscribe!";
                case GoPremiumReason.AddQuoteToPlaylist:
                    return "Go Premium to organise your wisdoms however you like.";
                case GoPremiumReason.QuoteRadio:
                    return "Go Premium and find more wisdoms on relevant topics.";
                case GoPremiumReason.ViewPlaylist:
                    return "To see full content please subscribe.";
                case GoPremiumReason.DailyMixPersonalisation:
                    return "To customise your Daily Mix anytime, please subscribe.";
                case GoPremiumReason.DailyMixPersonalisationNumberOfTags:
                    return "To add more tags in your Daily Mix, please subscribe.";
                case GoPremiumReason.CustomizeActivePlaylist:
                    return "You control what playlists are used as source for reminders.";
            }
        }

        public static void ClickedLockedContent(this GoPremiumReason reason)
        {
            GoPremiumHelper.ClickedLockedContent(reason);
        }

        /// <summary>
        /// Older screens name reasons from GoPremiumReasons; each is taken as the GoPremiumReason
        /// of the same name, or Content when there is none.
        /// </summary>
        private static GoPremiumReason ToReason(GoPremiumReasons reason)
        {
            // Enum.TryParse without the ignoreCase argument is case-sensitive, so a name must
            // match exactly, capitals included, to carry over.
            return Enum.TryParse(reason.ToString(), out GoPremiumReason result) ? result : GoPremiumReason.Content;
        }

        public static void ClickedLockedContent(this GoPremiumReasons reason)
        {
            GoPremiumHelper.ClickedLockedContent(ToReason(reason));
        }

        public static string GetShortDescription(this GoPremiumReasons reason)
        {
            return ToReason(reason).GetShortDescription();
        }

        /// <summary>
        /// The carousel item's name in words, e.g. "Full Playlist Control".
        /// </summary>
        public static string GetPopupCarouselTitle(this GoPremiumReasonCarousel item)
        {
            // The lookarounds match the empty spot between a lowercase and an uppercase letter, so
            // only those junctions gain a space; runs of capitals or digits stay joined, e.g.
            // DailyMixV2 gives Daily Mix V2.
            return Regex.Replace(item.ToString(), "(?<=[a-z])(?=[A-Z])", " ");
        }

        /// <summary>
        /// The tooltip text of the GoPremiumReason of the same name, else the default one.
        /// </summary>
        public static string GetPopupCarouselDescription(this GoPremiumReasonCarousel item)
        {
            return (Enum.TryParse(item.ToString(), out GoPremiumReason reason) ? reason : GoPremiumReason.Content).GetTooltipDescription();
        }

        public static string GetShortDescription(this GoPremiumReason reason)
        {
            // Only Search and ViewPlaylist get their own short text; every other reason falls to
            // the default.
            switch (reason)
            {
                default:
                    return "To experience everything that LiveBy has to offer, please subscribe.";
                case GoPremiumReason.Search:
                    return "To enable full search results please subscribe!";
                case GoPremiumReason.ViewPlaylist:
                    return "To see full content please subscribe";
            }
        }

        public static class GoPremiumHelper
        {
            /// <summary>
            /// Counts per reason, starting at zero on the first click; they are held only in static
            /// memory, so they start over when the app process restarts.
            /// </summary>
            private static Dictionary<GoPremiumReason, int> numOfLockedContentClickedByReason = new Dictionary<GoPremiumReason, int>();
            /// <summary>
            /// Every Nth click on the same reason opens the full popup. A value of zero or less
            /// means no popup, and the guard below also avoids a modulo by zero.
            /// </summary>
            private static int MaxNumOfClicksBeforePopup = 3;

            /// <summary>
            /// The pages of the premium popup's carousel, in order.
            /// </summary>
            public static readonly List<GoPremiumReasonCarousel> GoPremiumContent =
                ((GoPremiumReasonCarousel[])Enum.GetValues(typeof(GoPremiumReasonCarousel))).ToList();

            public static void ClickedLockedContent(GoPremiumReasons reason)
            {
                ClickedLockedContent(ToReason(reason));
            }

            public static void ClickedLockedContent(GoPremiumReason reason)
            {
                if (!numOfLockedContentClickedByReason.ContainsKey(reason))
                {
                    numOfLockedContentClickedByReason.Add(reason, 0);
                }

                // Incremented before the test, so the first click counts as 1.
                numOfLockedContentClickedByReason[reason]++;

                // With 3, clicks 1 and 2 show a toast, click 3 the popup, clicks 4 and 5 toasts,
                // click 6 the popup, and so on; the count is never reset, so the cycle repeats.
                if (MaxNumOfClicksBeforePopup > 0 && numOfLockedContentClickedByReason[reason] % MaxNumOfClicksBeforePopup == 0)
                {
                    PaymentConversionPopup.ShowWithTrialPriority(reason);
                }
                else
                {
                    PopupManager.PushModalAsync(Components.Popups.Payments.GoPremiumToast.Show(reason.GetTooltipDescription(), reason), true);
                }

                // Sent on both branches, after the popup or toast is queued.
                AnalyticsTracker.SendEvent("ClickedOnGoPremiumButton", "reason", reason.ToString());
            }

            public static void ClickedLockedFeature(FeatureId featureId, GoPremiumReason reason)
            {
                // Skips the counter, so a locked feature opens the popup every time. Analytics
                // logs LockedFeature with the feature id instead of the passed reason, which only
                // goes to the popup.
                AnalyticsTracker.SendEvent("ClickedOnGoPremiumButton", "reason", GoPremiumReason.LockedFeature.ToString(),
                    "featureId", featureId.ToString());

                PaymentConversionPopup.ShowWithTrialPriority(reason);
            }
        }
    }
}
