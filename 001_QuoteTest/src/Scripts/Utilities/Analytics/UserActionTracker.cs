/*
 * Turns user actions on playlists, quotes, pushes, login and legal links into named analytics
 * events. Each event is built as a dictionary of string values and handed to
 * AnalyticsTracker.SendEvent. Most methods wrap this work in try/catch and report any exception to
 * App Center Crashes instead of letting it reach the calling UI code. QuoteSeen, ClickOnRemotePush
 * and TrackLogin have no such guard. Membership flags are read from
 * UserModel.Instance.FeatureStatus at call time, so an event carries the status at the moment of
 * the action, not when the playlist or quote was loaded.
 */
using System;
using System.Collections.Generic;
using Microsoft.AppCenter.Crashes;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Utilities.Notifications;
using QuoteTest.Scripts.Utilities.Themes;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities.Analytics
{
    public class UserActionTracker
    {
        /// <summary>
        /// Uses the key playlist_title where the other playlist events use title, and is the only
        /// playlist event that adds isLocked, so reports that compare playlist events must map both
        /// keys. FeatureStatus is read without a null check: a null status throws inside the try,
        /// the event is not sent, and the exception goes to Crashes.
        /// </summary>
        public static void OpenPlaylist(PlaylistWrapper playlistWrapper)
        {
            try
            {
                var dictionary = new Dictionary<string, object>
                {
                    { "playlist_id", playlistWrapper.Id.ToString() },
                    { "playlist_title", playlistWrapper.CoverTitle },
                    { "playlist_type", playlistWrapper.Type.ToString() },
                    { "premium", UserModel.Instance.FeatureStatus.premium.ToString() },
                    { "unlockedAll", UserModel.Instance.FeatureStatus.unlockedAll.ToString() },
                    { "isLocked", playlistWrapper.IsLocked.ToString() }
                };

                AnalyticsTracker.SendEvent("OpenPlaylist", dictionary);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        
        /// <summary>
        /// Shares the exact key set of UnsubscribePlaylist, SavePlaylist and UnfollowPlaylist, so
        /// these four events differ only by name; keep them aligned when adding a field.
        /// </summary>
        public static void SubscribePlaylist(PlaylistWrapper playlist)
        {
            try
            {
                var dictionary = new Dictionary<string, object>
                {
                    { "playlist_id", playlist.Id.ToString() },
                    { "title", playlist.CoverTitle },
                    { "playlist_type", playlist.Type.ToString() },
                    { "premium", UserModel.Instance.FeatureStatus.premium.ToString() },
                    { "unlockedAll", UserModel.Instance.FeatureStatus.unlockedAll.ToString() }
                };

                AnalyticsTracker.SendEvent("SubscribePlaylist", dictionary);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        
        /// <summary>
        /// Same payload as SubscribePlaylist; only the event name tells the two actions apart.
        /// </summary>
        public static void UnsubscribePlaylist(PlaylistWrapper playlist)
        {
            try
            {
                var dictionary = new Dictionary<string, object>
                {
                    { "playlist_id", playlist.Id.ToString() },
                    { "title", playlist.CoverTitle },
                    { "playlist_type", playlist.Type.ToString() },
                    { "premium", UserModel.Instance.FeatureStatus.premium.ToString() },
                    { "unlockedAll", UserModel.Instance.FeatureStatus.unlockedAll.ToString() }
                };

                AnalyticsTracker.SendEvent("UnsubscribePlaylist", dictionary);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        
        /// <summary>
        /// A null FeatureStatus or null playlist throws inside the try, so no SavePlaylist event is
        /// sent for that call.
        /// </summary>
        public static void SavePlaylist(PlaylistWrapper playlist)
        {
            try
            {
                var dictionary = new Dictionary<string, object>
                {
                    { "playlist_id", playlist.Id.ToString() },
                    { "title", playlist.CoverTitle },
                    { "playlist_type", playlist.Type.ToString() },
                    { "premium", UserModel.Instance.FeatureStatus.premium.ToString() },
                    { "unlockedAll", UserModel.Instance.FeatureStatus.unlockedAll.ToString() }
                };

                AnalyticsTracker.SendEvent("SavePlaylist", dictionary);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        
        /// <summary>
        /// Builds the same five keys as SavePlaylist, under the event name UnfollowPlaylist.
        /// </summary>
        public static void UnfollowPlaylist(PlaylistWrapper playlist)
        {
            try
            {
                var dictionary = new Dictionary<string, object>
                {
                    { "playlist_id", playlist.Id.ToString() },
                    { "title", playlist.CoverTitle },
                    { "playlist_type", playlist.Type.ToString() },
                    { "premium", UserModel.Instance.FeatureStatus.premium.ToString() },
                    { "unlockedAll", UserModel.Instance.FeatureStatus.unlockedAll.ToString() }
                };

                AnalyticsTracker.SendEvent("UnfollowPlaylist", dictionary);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        /// <summary>
        /// Sends no playlist_type, unlike the other playlist events.
        /// </summary>
        public static void CreatePlaylist(PlaylistWrapper playlist)
        {
            try
            {
                var dictionary = new Dictionary<string, object>
                {
                    { "playlist_id", playlist.Id.ToString() },
                    { "title", playlist.CoverTitle },
                    { "premium", UserModel.Instance.FeatureStatus.premium.ToString() },
                    { "unlockedAll", UserModel.Instance.FeatureStatus.unlockedAll.ToString() }
                };

                AnalyticsTracker.SendEvent("CreatePlaylist", dictionary);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        
        public static void QuoteSeen(Messages.Quote quote)
        {
            // Uses the single key/value overload of SendEvent, so the event carries only quoteId
            // under that camel-case key. There is no try/catch, so a null quote throws to the
            // caller.
            AnalyticsTracker.SendEvent("QuoteSeen", "quoteId", quote.id.ToString());
        }
        
        /// <summary>
        /// Not guarded: a message without an alert throws a NullReferenceException to the caller
        /// rather than being logged. The notif_type value is fixed to remote for every event sent
        /// from this method.
        /// </summary>
        public static void ClickOnRemotePush(RemoteNotificationBody message)
        {
            var dictionary = new Dictionary<string, object>
            {
                { "notif_type", "remote" },
                { "title", message.alert.title },
                { "body", message.alert.body }
            };
            
            AnalyticsTracker.SendEvent("ClickOnPush", dictionary);
        }

        /// <summary>
        /// Stores the Xamarin.Forms UserAppTheme under system_theme and the ThemeManager mode under
        /// app_theme, so both theme settings are recorded together. There is no try/catch, so a
        /// failure here reaches the caller.
        /// </summary>
        public static void TrackLogin()
        {
            var dictionary = new Dictionary<string, object>
            {
                {"login_id", UserModel.Instance.UserId.ToString()},
                {"username", UserModel.Instance.Username},
                {"system_theme", Application.Current.UserAppTheme.ToString()},
                {"app_theme", ThemeManager.Instance.GetCurrentThemeMode().ToString()}
            };

            AnalyticsTracker.SendEvent("Login", dictionary);
        }
        
        public static void LikeQuote(Messages.Quote quote)
        {
            try
            {
                var dictionary = new Dictionary<string, object>()
                {
                    { "quote_id", quote.id.ToString() }
                };

                // Unlike most methods here, a null FeatureStatus is tolerated: the premium and
                // unlockedAll keys are left out and the event still goes out with quote_id alone.
                Messages.FeatureStatus featureStatus = UserModel.Instance.FeatureStatus;

                if (featureStatus != null)
                {
                    dictionary.Add("premium", featureStatus.premium.ToString());
                    dictionary.Add("unlockedAll", featureStatus.unlockedAll.ToString());
                }

                AnalyticsTracker.SendEvent("LikedQuote", dictionary);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        public static void ShareQuote(Messages.Quote quote, bool isText, bool hasWatermark, string quoteImage = null)
        {
            try
            {
                var dictionary = new Dictionary<string, object>()
                {
                    {"quote_id", quote.id.ToString()},
                };

                // quote_image is added only for a non-null, non-empty value; otherwise the key is
                // absent rather than present with no content.
                if (!string.IsNullOrEmpty(quoteImage))
                {
                    dictionary.Add("quote_image", quoteImage);
                }

                // is_text and is_image are always opposite strings, because bool.ToString gives
                // capitalized words: isText false yields is_text "False" and is_image "True".
                dictionary.Add("is_text", isText.ToString());
                dictionary.Add("is_image", (!isText).ToString());
                // FeatureStatus is dereferenced here without a check, so a null status throws
                // after the earlier keys are added and nothing is sent.
                dictionary.Add("premium", UserModel.Instance.FeatureStatus.premium.ToString());
                dictionary.Add("unlockedAll", UserModel.Instance.FeatureStatus.unlockedAll.ToString());
                dictionary.Add("hasWatermark", hasWatermark.ToString());

                AnalyticsTracker.SendEvent("ShareQuote", dictionary);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        
        /// <summary>
        /// AddedQuote, EditQuote, CreateQuote and DeleteQuote send identical payloads and differ
        /// only in event name.
        /// </summary>
        public static void AddedQuote(Messages.Quote quote)
        {
            try
            {
                var dictionary = new Dictionary<string, object>()
                {
                    {"quote_id", quote.id.ToString()},
                    {"premium", UserModel.Instance.FeatureStatus.premium.ToString()},
                    {"unlockedAll", UserModel.Instance.FeatureStatus.unlockedAll.ToString()},
                };

                AnalyticsTracker.SendEvent("AddedQuote", dictionary);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        
        /// <summary>
        /// A null quote or FeatureStatus is caught below and sent to Crashes; no EditQuote event
        /// results.
        /// </summary>
        public static void EditQuote(Messages.Quote quote)
        {
            try
            {
                var dictionary = new Dictionary<string, object>()
                {
                    {"quote_id", quote.id.ToString()},
                    {"premium", UserModel.Instance.FeatureStatus.premium.ToString()},
                    {"unlockedAll", UserModel.Instance.FeatureStatus.unlockedAll.ToString()},
                };

                AnalyticsTracker.SendEvent("EditQuote", dictionary);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        
        /// <summary>
        /// Same quote_id, premium and unlockedAll keys as AddedQuote, under the event name
        /// CreateQuote.
        /// </summary>
        public static void CreateQuote(Messages.Quote quote)
        {
            try
            {
                var dictionary = new Dictionary<string, object>()
                {
                    {"quote_id", quote.id.ToString()},
                    {"premium", UserModel.Instance.FeatureStatus.premium.ToString()},
                    {"unlockedAll", UserModel.Instance.FeatureStatus.unlockedAll.ToString()},
                };

                AnalyticsTracker.SendEvent("CreateQuote", dictionary);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        
        /// <summary>
        /// Keys match the other quote events; exceptions from building them are caught and reported
        /// rather than thrown.
        /// </summary>
        public static void DeleteQuote(Messages.Quote quote)
        {
            try
            {
                var dictionary = new Dictionary<string, object>()
                {
                    {"quote_id", quote.id.ToString()},
                    {"premium", UserModel.Instance.FeatureStatus.premium.ToString()},
                    {"unlockedAll", UserModel.Instance.FeatureStatus.unlockedAll.ToString()},
                };

                AnalyticsTracker.SendEvent("DeleteQuote", dictionary);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }

        public static void ClickedOnTermsOfService()
        {
            try
            {
                var dictionary = new Dictionary<string, object>();

                // Uses hasUnlockedAll rather than unlockedAll as its key. When FeatureStatus is
                // null an empty dictionary is sent, so the click is still counted.
                Messages.FeatureStatus featureStatus = UserModel.Instance.FeatureStatus;

                if (featureStatus != null)
                {
                    dictionary.Add("premium", featureStatus.premium.ToString());
                    dictionary.Add("hasUnlockedAll", featureStatus.unlockedAll.ToString());
                }
                
                AnalyticsTracker.SendEvent("TermsOfServiceClicked", dictionary);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
        
        public static void ClickedOnPrivacyPolicy()
        {
            try
            {
                var dictionary = new Dictionary<string, object>();

                // Same null handling and key names as ClickedOnTermsOfService.
                Messages.FeatureStatus featureStatus = UserModel.Instance.FeatureStatus;

                if (featureStatus != null)
                {
                    dictionary.Add("premium", featureStatus.premium.ToString());
                    dictionary.Add("hasUnlockedAll", featureStatus.unlockedAll.ToString());
                }
                
                // The event name is sent exactly as PrivacyPolicyCliked, so analytics queries must
                // use this exact string.
                AnalyticsTracker.SendEvent("PrivacyPolicyCliked", dictionary);
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
            }
        }
    }
}
