/*
 * Static helpers that gate playlist subscription, open playlist popups and store whether playlists
 * are shown as cards. Every popup opener passes a playlist-producing task to OpenPopupInternal.
 * That method shows a loading popup and awaits the task. It then either pushes the playlist view,
 * or removes the loader and shows an alert when the task throws or yields null. The radio openers
 * first await a ProgressionUtil feature check and return quietly when it fails.
 * TrySubscribePlaylist returns true after an unsubscribe, a subscribe or a go-premium prompt for
 * users without all features unlocked, and false otherwise.
 */
using Acr.UserDialogs;
using Rg.Plugins.Popup.Pages;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Playlists;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Models.Playlists;
using static QuoteTest.Scripts.Payments.GoPremiumReasonsExtensions;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Facebook;
using System.Threading.Tasks;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Payments;

namespace QuoteTest.Scripts.Models.Playlists
{
    public class PlaylistUtil
    {
        private const string UserCardViewKey = "UserCardView";

        /// <summary>
        /// Whether playlists are shown as cards, as chosen on the settings page.
        /// </summary>
        public static bool UserCardView
        {
            get => Utilities.PlayerPrefsUtil.GetBool(UserCardViewKey);
            set => Utilities.PlayerPrefsUtil.AddBool(UserCardViewKey, value);
        }

        public static async Task<bool> TrySubscribePlaylist(PlaylistWrapper playlist)
        {
            //for free users track the locked content by open popup
            if (!UserModel.Instance.FeatureStatus.premium)
            {
                // Non-premium users never reach the subscription logic, not even to unsubscribe:
                // they get the locked-content prompt with the CustomizeActivePlaylist reason and a
                // false result.
                GoPremiumHelper.ClickedLockedContent(GoPremiumReason.CustomizeActivePlaylist);
                return false;
            }

            // already subscribed so user wants to unsubscibe it
            if (playlist.IsSubscribed)
            {
                // Tapping a playlist that is already subscribed turns it off, and no feature or
                // limit check applies to removal.
                await LibraryModel.Instance.UnsubscribeToPlaylist(playlist);
                return true;
            }

            // When at least one playlist is already active, adding another needs the
            // ActivePlaylist feature, with AddToActive as the go-premium reason; a refusal stops
            // here with false.
            if (LibraryModel.Instance.Library.SubscribedPlaylists.Count >= 1)
            {
                var canUse = await ProgressionUtil.CanUseFeature(FeatureId.ActivePlaylist, GoPremiumReason.AddToActive);
                if (!canUse)
                {
                    return false;
                }

            }

            // LibraryModel decides whether this playlist can be added. If it refuses and the user
            // lacks unlocked features, a locked playlist prompts with the Content reason and an
            // unlocked one with AddToActive.
            if (LibraryModel.Instance.CanSubscribeToPlaylist(playlist))
            {
                await LibraryModel.Instance.SubscribeToPlaylist(playlist);
                return true;
            }

            if (!UserModel.Instance.HasUnlockedAllFeatures)
            {
                if (playlist.IsLocked)
                {
                    GoPremiumHelper.ClickedLockedContent(GoPremiumReason.Content);
                }
                else
                {
                    GoPremiumHelper.ClickedLockedContent(GoPremiumReason.AddToActive);
                }
                return true;
            }

            // Reached only by premium users with all features unlocked whom LibraryModel still
            // refuses, so the limit is reported as a toast.
            await PopupManager.PushModalAsync(new Toast("You reached maximum number of active playlists!", "\uF341", null));
            return false;
        }

        public static PopupPage CreatePlaylistPopup(PlaylistWrapper playlistWrapper)
        {
            // Each created view is logged as an opened playlist to UserActionTracker and as an
            // OpenPlaylist event with value 1 to FacebookManager, whether or not the caller pushes
            // it.
            UserActionTracker.OpenPlaylist(playlistWrapper);
            FacebookManager.LogEvent("OpenPlaylist", 1);
            return new PlaylistView { Playlist = playlistWrapper };
        }

        public static async Task OpenPopup(PlaylistWrapper playlistWrapper, bool shouldFetchQuotes = true)
        {
            await OpenPopupInternal(GetPlaylistQuotes(playlistWrapper, shouldFetchQuotes), "Searching for wisdoms...");
        }

        private static async Task<PlaylistWrapper> GetPlaylistQuotes(PlaylistWrapper playlistWrapper, bool shouldFetchQuotes)
        {
            if (!shouldFetchQuotes)
            {
                return playlistWrapper;
            }

            return await PlaylistsModel.Instance.GetPlaylistQuotes(playlistWrapper);
        }

        public static async Task OpenPopup(long playlistId)
        {
            await OpenPopupInternal(PlaylistsModel.Instance.GetFullPlaylistWrapper(playlistId), "Searching for wisdoms...");
        }

        public static async Task OpenQuoteRadioPlaylistPopup(long quoteId)
        {
            // The feature check runs before any loading popup is pushed, so a refusal leaves the
            // screen unchanged.
            if (!await ProgressionUtil.CanUseFeature(FeatureId.QuoteRadio, GoPremiumReason.QuoteRadio)) {
                return;
            }

            await OpenPopupInternal(QuotesModel.Instance.GetQuoteRadioPlaylist(quoteId), "Searching for wisdoms...");
        }

        public static async Task OpenAuthorRadioPlaylistPopup(string author)
        {
            if (!await ProgressionUtil.CanUseFeature(FeatureId.AuthorRadio, GoPremiumReason.ArtistsRadio)) {
                return;
            }

            await OpenPopupInternal(PlaylistsModel.Instance.GetAuthorRadio(author), "Searching for wisdoms...");
        }

        public static async Task OpenCoreValuePlaylistPopup(string coreValue)
        {
            await OpenPopupInternal(CoreValueUtils.GetPlaylistForCoreValue(coreValue), "Searching for wisdoms...");
        }

        /// <summary>
        /// The caller creates the retriever before this runs, so any work it does before its first
        /// await has already happened. Only its completion is awaited here, inside the try, while
        /// the loader is shown.
        /// </summary>
        private static async Task OpenPopupInternal(Task<PlaylistWrapper> playlistRetriever, string loadingMessage = "Searching for wisdoms...")
        {
            var loadingPage = new LoadingPopupPage(loadingMessage);
            await PopupManager.PushModalAsync(loadingPage);
            PlaylistWrapper finalPlaylistWrapper = null;

            try
            {
                finalPlaylistWrapper = await playlistRetriever;
            }
            catch (System.Exception e)
            {
                // The loader is removed before the alert, so a failed request does not leave the
                // loading popup on screen.
                AnalyticsTracker.TrackError(e, "Failed to retrieve playlsit");

                await PopupManager.RemovePageAsync(loadingPage);
                UserDialogs.Instance.Alert("Something went wrong during retrieving playlists. Please try again.");
                return;
            }
            // A null playlist, for example from GetFullPlaylistWrapper or GetAuthorRadio when the
            // server answers with nothing, ends the same way but is not sent to analytics.
            if (finalPlaylistWrapper == null)
            {
                await PopupManager.RemovePageAsync(loadingPage);

                UserDialogs.Instance.Alert("Something went wrong during retrieving playlists. Please try again.");
                return;
            }

            // The playlist view is pushed before the loader is removed, so the loader stays up
            // until the view is on the popup stack.
            await PopupManager.PushModalAsync(CreatePlaylistPopup(finalPlaylistWrapper));
            await PopupManager.RemovePageAsync(loadingPage);
        }

    }
}
