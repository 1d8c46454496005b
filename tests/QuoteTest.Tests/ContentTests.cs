using Android.Content;
using Plugin.InAppBilling;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.DailyMixPersonilization;
using QuoteTest.Components.Popups.Payments;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Components.Popups.Playlists;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Components.Popups.Quotes;
using QuoteTest.Components.Popups.Quotes.Share;
using QuoteTest.Components.ReflectPrinciplesApp.Popups.WisdomsCorner;
using QuoteTest.Components.Tutorial;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Models.Principles;
using QuoteTestDevice;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace QuoteTest.Tests
{
    /// <summary>
    /// Wisdom Corner and Legends, search, playlists, quote actions, own quotes and collections.
    /// </summary>
    [Collection("app")]
    public class ContentTests
    {
        /// <summary>
        /// A new user with the Wisdom Corner open (above the first-session tutorial) once its recommendations have come.
        /// </summary>
        static Phone StartInWisdomCorner()
        {
            var phone = AppHarness.StartUnderTutorial();
            // The task from Show is not awaited; the wait on "Top quotes" below is what marks the
            // popup as open with its recommendations in.
            _ = WisdomsCornerPopup.Show();
            Assert.True(AppHarness.WaitFor(phone, () => phone.Screen().Contains("Top quotes")));
            return phone;
        }

        /// <summary>
        /// The text after the last "== popup" marker, which the tests treat as the topmost popup;
        /// where no marker occurs, Split leaves the whole screen as its only piece.
        /// </summary>
        static string Top(Phone phone) => phone.Screen().Split("== popup").Last();

        /// <summary>
        /// The playlist as the server now keeps it.
        /// </summary>
        static List<string> ServerQuotes(Phone phone, PlaylistWrapper playlist)
        {
            // The call gets a new wrapper holding only the id, name and type, not the quotes the
            // given wrapper already holds. Done pumps the main loop until the task ends and then
            // returns its result.
            return AppHarness.Done(phone, PlaylistsModel.Instance.GetPlaylistQuotes(new PlaylistWrapper(playlist.Id, playlist.Name, playlist.Type))).Quotes.Select(q => q.text).ToList();
        }

        [Fact]
        public void WisdomCornerRecommendsAndLegendsOpenFreeListsOnly()
        {
            var phone = StartInWisdomCorner();
            // The pattern "is var screen" takes one Screen() snapshot, so both names are checked
            // in the same rendering.
            Assert.True(AppHarness.WaitFor(phone, () => phone.Screen() is var screen && screen.Contains("Marcus Aurelius") && screen.Contains("Book of The Week")));

            phone.Tap("Legends");
            // A free legend opens its principles. The principle text is checked in the top popup
            // only, so a match on the list underneath does not count.
            phone.Tap("The Stoics");
            AppHarness.Opened<LifePrinciplesPopup>(phone);
            Assert.Contains("Focus on what I can control", Top(phone));
            // Back closes the principles popup, so the next tap lands on the Legends list again.
            phone.Back();

            // A premium list stays closed to a free user: the upgrade toast comes instead.
            phone.Tap("A calm life");
            AppHarness.Opened<GoPremiumToast>(phone);
            // This is checked after the toast has opened, so the principles popup had its chance
            // to appear and did not.
            Assert.Null(PopupManager.FindOpenedPopup<LifePrinciplesPopup>());
            phone.Quit();
        }

        [Fact]
        public void SearchFindsEachWordsMatchesAndAnEmptySearchShowsThePreview()
        {
            var phone = StartInWisdomCorner();
            phone.Tap("Search");
            phone.Type("SearchEntry mind");
            // "mind" matches the first quote and not the journey quote. The next search reverses
            // that, which shows the results follow the current words and not the earlier ones.
            Assert.True(AppHarness.WaitFor(phone, () => Top(phone).Contains("You have power over your mind")));
            Assert.DoesNotContain("A journey of a thousand miles", Top(phone));

            phone.Type("SearchEntry journey");
            Assert.True(AppHarness.WaitFor(phone, () => Top(phone).Contains("A journey of a thousand miles")));
            Assert.DoesNotContain("You have power over your mind", Top(phone));

            // With no text after the entry name, the search is emptied. The results container must
            // leave the top popup and the preview must come back, with no wait between the typing
            // and the asserts.
            phone.Type("SearchEntry");
            Assert.DoesNotContain("SearchResultsContainer", Top(phone));
            Assert.Contains("PreviewContainer", Top(phone));
            phone.Quit();
        }

        [Fact]
        public void PlaylistOpensWithItsQuotesAndSimilarAuthorsWhileActiveStaysPremium()
        {
            var phone = StartInWisdomCorner();
            phone.Tap("Top quotes");
            var view = AppHarness.Opened<PlaylistView>(phone);
            // The view holds eight quotes and its counter shows the first of them as "1/8".
            Assert.Equal(8, view.Playlist.Quotes.Count);
            Assert.Contains("1/8", Top(phone));

            phone.Tap("BtnAddToActive");
            AppHarness.Opened<GoPremiumToast>(phone);
            // For a free user, adding to active opens the upgrade toast instead, and the library
            // keeps no subscription.
            Assert.False(LibraryModel.Instance.IsSubscribed(view.Playlist));
            // The toast must be gone, leaving the playlist view on top, before the author holder
            // can be tapped.
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.TopPopup is PlaylistView));

            phone.Tap("AuthorHolder");
            // The author's own playlist opens on top of the quotes list.
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.TopPopup is PlaylistView author && author.Playlist.Name == "Marcus Aurelius"));
            phone.Tap("BtnSimilar");
            AppHarness.Opened<SimilarPlaylistsPopup>(phone);
            Assert.Contains("Seneca", Top(phone));
            // The similar list names another author and leaves out the author it was opened from.
            Assert.DoesNotContain("Marcus Aurelius", Top(phone));
            phone.Quit();
        }

        [Fact]
        public void PremiumUserMakesAPlaylistActiveOpensAuthorRadioAndCustomisesTheDailyMix()
        {
            var phone = StartInWisdomCorner();
            CrossInAppBilling.RecordPurchase("premium.yearly");
            try
            {
                phone.Tap("Daily mix");
                AppHarness.Opened<PlaylistView>(phone);
                phone.Tap("BtnCustomise");
                // As a free user, Customise leads to the payment conversion popup rather than to
                // the personalisation.
                AppHarness.Opened<PaymentConversionPopup>(phone);
                phone.Tap("SUBSCRIBE");
                phone.Tap("COMPLETE PURCHASE");
                // The purchase is complete only when the premium flag is set, the thank-you popup
                // is on top and both payment popups have closed.
                Assert.True(AppHarness.WaitFor(phone, () => UserModel.Instance.FeatureStatus.premium
                    && PopupManager.TopPopup is ThankYouPopup && PopupManager.FindOpenedPopup<PaymentConversionPopup>() == null && PopupManager.FindOpenedPopup<PaymentSubscriptionPopup>() == null));
            }
            finally
            {
                CrossInAppBilling.ClearPurchases();
            }
            // This closes the thank-you popup, so the Daily mix view is on top again.
            phone.Tap("Ok, lets go!");

            // The same button, now pressed by a premium user, opens the personalisation popup.
            phone.Tap("BtnCustomise");
            AppHarness.Opened<DailyMixPersonilizationPopup>(phone);
            Assert.True(AppHarness.WaitFor(phone, () => Top(phone).Contains("Available Tags")));
            phone.Tap("Seneca");
            phone.Tap("BtnUpdateNow");
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.FindOpenedPopup<DailyMixPersonilizationPopup>() == null));
            // The tag picked in the popup is checked in the personalisation the server now gives
            // back, not just on screen.
            Assert.Contains(AppHarness.Done(phone, PlaylistsModel.Instance.GetDailyMixPersonalization()).myTags, t => t.name == "Seneca");
            phone.Back();

            phone.Tap("Seneca");
            var seneca = AppHarness.Opened<PlaylistView>(phone).Playlist;
            phone.Tap("BtnAddToActive");
            // A premium user's add-to-active becomes a subscription; it is awaited because the
            // server call ends later.
            Assert.True(AppHarness.WaitFor(phone, () => LibraryModel.Instance.IsSubscribed(seneca)));
            phone.Tap("RightIcon");
            phone.Tap("Go to Artist Radio");
            // The radio entry opens a playlist named after the author with " radio" added.
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.TopPopup is PlaylistView radio && radio.Playlist.Name == "Seneca radio"));
            phone.Quit();
        }

        [Fact]
        public void QuoteIsLikedSharedReportedAddedToANewPlaylistAndAttached()
        {
            var phone = StartInWisdomCorner();
            // The number of activities started so far, so only the three share intents below are
            // counted.
            var shared = Context.StartedActivities.Count;
            phone.Tap("Top quotes");
            var top = AppHarness.Opened<PlaylistView>(phone).Playlist;
            var quote = top.Quotes[0];

            phone.Tap("BtnLike");
            // The like shows in the model as soon as the tap returns, and the server's liked
            // playlist holds the quote too.
            Assert.True(PlaylistsModel.Instance.IsLiked(quote));
            Assert.Contains(quote.text, ServerQuotes(phone, PlaylistsModel.Instance.LikedQuotesPlaylist));

            phone.Tap("BtnShare");
            phone.Tap("Share as Text");
            phone.Tap("BtnShare");
            phone.Tap("Share Url");
            phone.Tap("BtnShare");
            // The image route opens its own popup, whose BtnShare sends the third intent.
            phone.Tap("Share as Image");
            AppHarness.Opened<ShareQuoteImagePopup>(phone);
            phone.Tap("BtnShare");
            // Exactly three new activities: one each for text, link and image.
            Assert.True(AppHarness.WaitFor(phone, () => Context.StartedActivities.Count == shared + 3));
            var sent = Context.StartedActivities.Skip(shared).ToList();
            Assert.StartsWith(quote.text, sent[0].GetStringExtra(Intent.ExtraText));
            Assert.StartsWith("https://", sent[1].GetStringExtra(Intent.ExtraText));
            Assert.Equal("image/png", sent[2].Type);
            Assert.True(sent[2].HasExtra(Intent.ExtraStream));

            phone.Tap("BtnMoreOptions");
            phone.Tap("Report");
            Assert.Contains("Quote reported", Top(phone));
            // The "Quote reported" message sits on top briefly; the test waits until the playlist
            // view is top again before opening the menu once more.
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.TopPopup is PlaylistView));

            // "Create Playlist" in the add menu makes the playlist with this quote in it.
            phone.Tap("BtnMoreOptions");
            phone.Tap("Add to Playlist");
            phone.Tap("Create Playlist");
            phone.Type("EntryName Morning");
            phone.Tap("CREATE");
            // Before this, the user had no own playlists, so a count of one means the new playlist
            // was made.
            Assert.True(AppHarness.WaitFor(phone, () => LibraryModel.Instance.Library.UserPlaylists.Count == 1));
            var morning = LibraryModel.Instance.Library.UserPlaylists[0];
            // The server's copy of the new playlist holds exactly the quote it was created from.
            Assert.Equal(new[] { quote.text }, ServerQuotes(phone, morning));
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.TopPopup is PlaylistView));

            phone.Tap("BtnMoreOptions");
            phone.Tap("Attach to Principle");
            AppHarness.Opened<SelectPrinciplePopup>(phone);
            phone.Tap("Be grateful");
            // The principle is looked up by title; the wait is for the server to answer before the
            // quote's id appears among its attached quotes.
            var grateful = PrinciplesModel.Instance.GetAllPrinciples().Find(p => p.Title == "Be grateful");
            Assert.True(AppHarness.WaitFor(phone, () => grateful.AttachedQuotes.Any(a => a.Quote.id == quote.id)));
            phone.Quit();
        }

        [Fact]
        public void OwnPlaylistsShowAllTheirQuotes()
        {
            var phone = StartInWisdomCorner();
            phone.Tap("Top quotes");
            AppHarness.Opened<PlaylistView>(phone);
            // The quotes are read from the open view. BtnLike likes the first quote, the one on
            // screen; the second is liked straight through the model, so both ways reach Your
            // Favorites.
            var quotes = PopupManager.FindOpenedPopup<PlaylistView>().Playlist.Quotes;
            phone.Tap("BtnLike");
            QuotesModel.Instance.LikeQuote(quotes[1]);
            phone.Back();

            phone.Tap("Your Favorites");
            Assert.True(AppHarness.WaitFor(phone, () => Top(phone).Contains(quotes[0].text) && Top(phone).Contains(quotes[1].text)));
            // An own list shows all its quotes, with no subscribe prompt cutting it short for a
            // free user.
            Assert.DoesNotContain("To see full content please subscribe", Top(phone));
            phone.Quit();
        }

        [Fact]
        public void OwnQuoteIsCreatedEditedAndDeletedAndACollectionIsCreatedEditedAndDeleted()
        {
            var phone = StartInWisdomCorner();
            phone.Tap("CustomFrame");
            AppHarness.Opened<AddQuoteOrCollectionPopup>(phone);
            phone.Tap("BtnAddQuote");
            phone.Type("EntryAuthor Grandma");
            phone.Type("EntryQuote Measure twice, cut once.");
            phone.Tap("BtnAction");
            // Saving an own quote goes on to the add-to-playlist menu. By then the server's
            // own-quotes list holds just the new text.
            AppHarness.Opened<AddToPlaylistMenu>(phone);
            var own = LibraryModel.Instance.Library.OwnedQuotes;
            Assert.Equal(new[] { "Measure twice, cut once." }, ServerQuotes(phone, own));
            // This cancels the add menu; the quote stays saved.
            phone.Tap("BtnCancel");

            phone.Tap("My quotes");
            AppHarness.Opened<PlaylistView>(phone);
            phone.Tap("BtnMoreOptions");
            phone.Tap("Edit");
            AppHarness.Opened<EditQuotePopup>(phone);
            // An edit left with back changes nothing.
            phone.Type("EntryQuote Measure never.");
            phone.Back();
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.TopPopup is QuoteMenu));
            // After Back from the edit, the quote menu is on top again and the quote text is
            // unchanged.
            Assert.Equal("Measure twice, cut once.", own.Quotes.Single().text);
            phone.Tap("Edit");
            AppHarness.Opened<EditQuotePopup>(phone);
            phone.Type("EntryQuote Measure twice, cut once, sand always.");
            phone.Tap("Save");
            Assert.True(AppHarness.WaitFor(phone, () => Top(phone).Contains("sand always")));
            // The saved edit replaces the text on the server and does not add a second quote.
            Assert.Equal(new[] { "Measure twice, cut once, sand always." }, ServerQuotes(phone, own));

            phone.Tap("BtnMoreOptions");
            phone.Tap("Delete");
            Assert.True(AppHarness.WaitFor(phone, () => own.Quotes.Count == 0));
            // The delete empties both the local list and the server's copy.
            Assert.Empty(ServerQuotes(phone, own));
            phone.Back();

            // A collection the server fails to create is not added, and nothing breaks.
            var errors = MainLoop.Errors.Count;
            var server = RestService.ServerAddress;
            RestService.InitMainServer(server + "/unreachable");
            phone.Tap("CustomFrame");
            phone.Tap("BtnAddQuoteCollection");
            phone.Type("EntryName Stoic mornings");
            phone.Tap("CREATE");
            // A fixed wait, since success here is a change that does not happen.
            phone.Wait(2);
            // The real address is restored before the asserts, so the second creation below
            // reaches the server.
            RestService.InitMainServer(server);
            Assert.Equal(errors, MainLoop.Errors.Count);
            Assert.Empty(LibraryModel.Instance.Library.UserPlaylists);

            phone.Tap("CustomFrame");
            phone.Tap("BtnAddQuoteCollection");
            phone.Type("EntryName Stoic mornings");
            phone.Tap("CREATE");
            // After a successful create, the Wisdom Corner is on top again and lists the new
            // collection.
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.TopPopup is WisdomsCornerPopup && phone.Screen().Contains("Stoic mornings")));
            var collection = LibraryModel.Instance.Library.UserPlaylists.Single();
            phone.Tap("Stoic mornings");
            AppHarness.Opened<PlaylistView>(phone);
            phone.Tap("RightIcon");
            phone.Tap("Edit");
            phone.Type("EntryName Stoic evenings");
            phone.Tap("SAVE");
            Assert.True(AppHarness.WaitFor(phone, () => collection.Name == "Stoic evenings"));
            // The rename shows on the local wrapper and in a fresh read from the server.
            Assert.Equal("Stoic evenings", AppHarness.Done(phone, PlaylistsModel.Instance.GetFullPlaylistWrapper(collection.Id)).Name);

            phone.Tap("RightIcon");
            phone.Tap("Delete");
            phone.Tap("Yes");
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.TopPopup is WisdomsCornerPopup));
            Assert.Empty(LibraryModel.Instance.Library.UserPlaylists);
            Assert.DoesNotContain("Stoic", phone.Screen());
            // A deleted playlist's id now gives null from GetFullPlaylistWrapper.
            Assert.Null(AppHarness.Done(phone, PlaylistsModel.Instance.GetFullPlaylistWrapper(collection.Id)));
            phone.Quit();
        }
    }
}
