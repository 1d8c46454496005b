/*
 * Exercises life principles, principle lists, core values, reflections and decision making by
 * tapping a simulated phone and checking both its screen text and the PrinciplesModel singleton.
 * The helpers make every input an assertion: Tap and Type fail unless the device reports that the
 * input was taken, and Shows polls the screen text. StartPastTutorial and Restart return only
 * after the principles have loaded, so a test can read the model at once. Tests that pass a temp
 * data folder restart on it to check what the server kept. The tests rely on the new user's three
 * starting principles and on built-in core values and principles that are not the user's.
 */
using Plugin.InAppBilling;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.DecisionMaking;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Components.Popups.Playlists;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Components.Popups.Principles.PreviewPopup;
using QuoteTest.Components.Popups.Principles.PreviewPopup.Renderers;
using QuoteTest.Components.Popups.Principles.PrincipleGraph;
using QuoteTest.Components.Popups.Quotes;
using QuoteTest.Components.Popups.ReflectPopup;
using QuoteTest.Components.ReflectPrinciplesApp;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.ProgressBar;
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTestDevice;
using Xamarin.Forms;
using Xunit;

namespace QuoteTest.Tests
{
    /// <summary>
    /// Life principles (create, manage, reflect, lists), core values and decision making.
    /// </summary>
    [Collection("app")]
    public class PrincipleTests
    {
        /// <summary>
        /// Read through the singleton on every use, so a restart that replaces the instance is
        /// picked up.
        /// </summary>
        static PrinciplesModel Principles => PrinciplesModel.Instance;

        /// <summary>
        /// Exact title match over all principles, returning null when none matches; the tests use
        /// it both to wait for a creation and to check a deletion. If two principles share a title,
        /// the first one wins.
        /// </summary>
        static PrincipleWrapper Mine(string title) => Principles.GetAllPrinciples().FirstOrDefault(p => p.Title == title);

        /// <summary>
        /// The user's touch; it must land on something that takes it.
        /// </summary>
        static void Tap(Phone phone, string target)
        {
            // The device returns a status string rather than throwing, so the result is checked
            // here.
            var result = phone.Tap(target);
            // Passes when the reply starts with any of the six success words; the failure message
            // is the device's reply, which says why the touch was refused.
            Assert.True(new[] { "clicked", "tapped", "touched", "selected", "answered", "switched" }.Any(result.StartsWith), result);
        }

        /// <summary>
        /// The argument is the field name, one space, then the text, as in "PrincipleTitle Be
        /// honest with myself".
        /// </summary>
        static void Type(Phone phone, string fieldAndText) => Assert.StartsWith("typed", phone.Type(fieldAndText));

        /// <summary>
        /// Labels appear in the screen dump with their text in quotes, so callers pass "\"title\""
        /// to match a whole label rather than a fragment of one.
        /// </summary>
        static bool Shows(Phone phone, string text) => AppHarness.WaitFor(phone, () => phone.Screen().Contains(text), 3);

        /// <summary>
        /// A new user (Be grateful, Never stop learning, Take care of my body) past the first-session tutorial, with the principles loaded.
        /// </summary>
        static Phone StartPastTutorial(string data = null)
        {
            var phone = AppHarness.StartAfterTutorial(data);
            // LifePrinciples stays null until the principles have loaded; the tests read it
            // immediately after starting.
            Assert.True(AppHarness.WaitFor(phone, () => Principles.LifePrinciples != null));
            return phone;
        }

        /// <summary>
        /// The two steps of AddPrinciplePopup and SelectCoreValuePopup; null keeps what the popup offers.
        /// </summary>
        static void FillPrinciple(Phone phone, string title, string coreValue)
        {
            AppHarness.Opened<AddPrinciplePopup>(phone);
            // A null title leaves what the popup prefilled, such as a quote's text or a copied
            // principle's title.
            if (title != null)
                Type(phone, "PrincipleTitle " + title);
            Tap(phone, "BtnNext");
            AppHarness.Opened<SelectCoreValuePopup>(phone);
            // With a null coreValue, nothing is tapped and Next takes the value the popup already
            // selected.
            if (coreValue != null)
                Tap(phone, coreValue);
            Tap(phone, "BtnNext");
        }

        /// <summary>
        /// Quits the running phone, if one is given, and starts a new one on the same data folder,
        /// so the state that follows comes from storage and the server.
        /// </summary>
        static Phone Restart(string data, Phone running = null)
        {
            running?.Quit();
            var phone = AppHarness.Start(data);
            // Waits for both the main page and the loaded principles, so lookups through Mine
            // right after the restart see the reloaded data.
            Assert.True(AppHarness.WaitFor(phone, () => Application.Current.MainPage is MainPage && Principles.LifePrinciples != null));
            return phone;
        }

        [Fact]
        public void CreatePrincipleRefusesEmptyTextNeedsACoreValueAndStopsAtTheFreeLimit()
        {
            var phone = StartPastTutorial();
            Tap(phone, "AddPrincipleButton");
            Tap(phone, "Add Principle");
            var add = AppHarness.Opened<AddPrinciplePopup>(phone);
            // Next is disabled while the title is empty.
            var next = add.FindByName<Button>("BtnNext");
            Assert.False(next.IsEnabled);
            // A whitespace-only title still leaves Next disabled, so blank text counts as empty.
            Type(phone, "PrincipleTitle    ");
            Assert.False(next.IsEnabled);
            Type(phone, "PrincipleTitle Be honest with myself");
            Tap(phone, "BtnNext");

            var select = AppHarness.Opened<SelectCoreValuePopup>(phone);
            // The second step stays disabled until a core value is picked.
            Assert.False(select.FindByName<Button>("BtnNext").IsEnabled);
            Tap(phone, "Courage");
            Tap(phone, "BtnNext");
            // Waits for both the created principle and the closed popup, since the principle can
            // appear before the popups close.
            Assert.True(AppHarness.WaitFor(phone, () => Mine("Be honest with myself") != null && PopupManager.FindOpenedPopup<SelectCoreValuePopup>() == null));
            Assert.Equal("Courage", Mine("Be honest with myself").CoreValue);
            Assert.Null(PopupManager.FindOpenedPopup<AddPrinciplePopup>());
            Assert.True(Shows(phone, "\"Be honest with myself\""));

            // The fifth principle fills the free slots; the next one is offered premium instead.
            AppHarness.Done(phone, Principles.CreatePrinciple(Principles.LifePrinciples, new CreatePrincipleRequest { title = "Keep my word", coreValue = "Honesty", principleListId = Principles.LifePrinciples.Id }));
            Tap(phone, "AddPrincipleButton");
            Tap(phone, "Add Principle");
            // At the limit, the same taps open the premium offer and no AddPrinciplePopup.
            Assert.NotNull(AppHarness.Opened<PaymentConversionPopup>(phone));
            Assert.Null(PopupManager.FindOpenedPopup<AddPrinciplePopup>());
            phone.Quit();
        }

        [Fact]
        public void PrincipleNotesEditAndDeleteAreKeptByTheServer()
        {
            var data = Directory.CreateTempSubdirectory("quotetest-").FullName;
            var phone = StartPastTutorial(data);
            // The wrapper is held across the edits; its Reflections collection is checked as notes
            // are added and removed.
            var grateful = Mine("Be grateful");
            Tap(phone, "Be grateful");
            AppHarness.Opened<PrinciplePreviewPopup>(phone);
            Tap(phone, "Notes");
            Tap(phone, "BtnAddNote");
            Type(phone, "NoteEditor I wrote one thing today");
            Tap(phone, "BtnSubmit");
            Assert.True(AppHarness.WaitFor(phone, () => grateful.Reflections.Count == 1));
            // With one note in the list, EditIcon edits that note.
            Tap(phone, "EditIcon");
            Type(phone, "NoteEditor I wrote three things today");
            Tap(phone, "BtnSubmit");
            Tap(phone, "BtnAddNote");
            Type(phone, "NoteEditor A note to throw away");
            Tap(phone, "BtnSubmit");
            Assert.True(AppHarness.WaitFor(phone, () => grateful.Reflections.Count == 2));
            // The note left after this deletion is checked below, which shows the throwaway note
            // was the one removed.
            Tap(phone, "DeleteIcon");
            Tap(phone, "Yes");
            Assert.True(AppHarness.WaitFor(phone, () => grateful.Reflections.Count == 1));
            Assert.True(Shows(phone, "\"I wrote three things today\""));

            Tap(phone, "BtnMoreOptions");
            Tap(phone, "Edit");
            // Editing a principle goes through the same two popups as creating one, prefilled with
            // the current title.
            FillPrinciple(phone, "Be grateful every day", "Kindness");
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.FindOpenedPopup<SelectCoreValuePopup>() == null));
            Assert.True(Shows(phone, "\"Be grateful every day\""));
            // Back closes the preview, returning to the list where the next principle is tapped.
            phone.Back();

            Tap(phone, "Never stop learning");
            AppHarness.Opened<PrinciplePreviewPopup>(phone);
            Tap(phone, "BtnMoreOptions");
            Tap(phone, "Delete");
            Tap(phone, "Yes");
            // A deletion must remove the principle from the model and also close its preview.
            Assert.True(AppHarness.WaitFor(phone, () => Mine("Never stop learning") == null && PopupManager.FindOpenedPopup<PrinciplePreviewPopup>() == null));

            // After the restart the old wrappers belong to the quit session, so every value below
            // is looked up again.
            phone = Restart(data, phone);
            Assert.Null(Mine("Never stop learning"));
            grateful = Mine("Be grateful every day");
            Assert.Equal("Kindness", grateful.CoreValue);
            Assert.Equal(new[] { "I wrote three things today" }, grateful.Reflections.Select(r => r.Description));
            // A note is no reflection: the principle still waits for today's.
            Assert.True(grateful.CanReflect());
            phone.Quit();
        }

        [Fact]
        public void QuoteAddedAsPrincipleIsAttachedAndRemovedFromTheQuotesTab()
        {
            var phone = StartPastTutorial();
            // Done waits for the quote fetch to finish and returns its result.
            var quote = AppHarness.Done(phone, QuotesModel.Instance.GetFullQuote(2));
            // The menu is pushed without awaiting, with null for its last two arguments.
            _ = PopupManager.PushModalAsync(new QuoteMenu(quote, null, null));
            Tap(phone, "Add as Principle");
            // A null title keeps the quote text as the principle's title, which is why the lookup
            // below uses quote.text.
            FillPrinciple(phone, null, "Discipline");
            Assert.True(AppHarness.WaitFor(phone, () => Mine(quote.text) != null));
            var principle = Mine(quote.text);
            // Exactly one quote is attached, and it is the one the menu was opened for.
            Assert.Equal(new[] { quote.id }, principle.AttachedQuotes.Select(a => a.Quote.id));

            // The preview is opened directly for the new principle, not by tapping it.
            _ = PrinciplePreviewPopup.Show(principle);
            var preview = AppHarness.Opened<PrinciplePreviewPopup>(phone);
            Tap(phone, "QuotesTab");
            Assert.True(Shows(phone, quote.text));
            // The attached quote's menu button, as its renderer in the tab raises it.
            var tab = AppHarness.All<PreviewQuotesTab>(preview).First();
            var renderer = new AttachedQuoteRenderer { BindingContext = principle.AttachedQuotes[0] };
            // The private click handler is invoked by reflection with a renderer bound to the
            // attached quote as its sender. If the handler is renamed or its parameters change,
            // GetMethod returns null and Invoke throws.
            typeof(PreviewQuotesTab).GetMethod("OnQuoteBtnMoreClicked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(tab, new object[] { renderer, EventArgs.Empty });
            AppHarness.Opened<QuoteMenu>(phone);
            Tap(phone, "RemoveAttachedTo");
            Assert.True(AppHarness.WaitFor(phone, () => principle.AttachedQuotes.Count == 0));
            // Fetching the attached quotes again confirms the removal also reached the server.
            Assert.Empty(AppHarness.Done(phone, Principles.GetAttachedQUotes(principle)));
            phone.Quit();
        }

        [Fact]
        public void ReflectWritesANoteOnTheFirstPrincipleAndSkipsTheNext()
        {
            var phone = StartPastTutorial();
            Tap(phone, "LifeChartTabIcon");
            Tap(phone, "Reflect");
            var reflect = AppHarness.Opened<ReflectPopup>(phone);
            // CubeView is the card carousel; its SelectedItem is the principle on the card in
            // front.
            var cards = reflect.FindByName<PanCardView.CardsView>("CubeView");
            var first = (PrincipleWrapper)cards.SelectedItem;
            Assert.True(first.CanReflect());
            Tap(phone, "Add Note");
            Type(phone, "NoteEditor ok");
            // A two-letter note keeps submit disabled, so a note needs more text than that.
            Assert.False(reflect.FindByName<Button>("BtnSubmitNote").IsEnabled);
            Type(phone, "NoteEditor Grateful for a quiet morning");
            Tap(phone, "BtnSubmitNote");
            // Submitting a note moves the carousel on to the second card.
            Assert.True(AppHarness.WaitFor(phone, () => cards.SelectedIndex == 1));
            Assert.False(first.CanReflect());
            Assert.Equal("Grateful for a quiet morning", first.Reflections[0].Description);
            // After one reflection, the first principle's level is expected to be 2.
            Assert.Equal(2, first.CalculateLevel());

            var second = (PrincipleWrapper)cards.SelectedItem;
            // Closing with the second card in front marks that card as skipped, but it can still
            // be reflected today.
            Tap(phone, "CloseIcon");
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.FindOpenedPopup<ReflectPopup>() == null));
            Assert.True(second.IsSkipped());
            Assert.True(second.CanReflect());
            phone.Quit();
        }

        [Fact]
        public void TouchingAReflectCardSkipsItAfterAOneTimeWarningAndTheLeftHalfGoesBack()
        {
            var phone = StartPastTutorial();
            Tap(phone, "LifeChartTabIcon");
            Tap(phone, "Reflect");
            var cards = AppHarness.Opened<ReflectPopup>(phone).FindByName<PanCardView.CardsView>("CubeView");
            var first = (PrincipleWrapper)cards.SelectedItem;
            // The press falls on the card's right side (x 350); the first such touch brings up the
            // skip warning dialog.
            phone.Press("PrincipleText 0.1 at 350,100");
            Assert.Contains("== dialog If you skip reflecting", phone.Screen());
            // Declining the warning leaves the card unskipped.
            Tap(phone, "Not Really");

            // Not skipped, the card is read to its end and reflected, and the next one shows; a touch on its right half skips
            // that one without asking again.
            Assert.True(AppHarness.WaitFor(phone, () => cards.SelectedIndex == 1));
            Assert.False(first.IsSkipped());
            Assert.False(first.CanReflect());
            var second = (PrincipleWrapper)cards.SelectedItem;
            phone.Press("PrincipleText 0.1 at 350,100");
            // Without a dialog, the press moves straight to index 2, so no wait is needed.
            Assert.Equal(2, cards.SelectedIndex);
            Assert.True(second.IsSkipped());
            Assert.DoesNotContain("== dialog", phone.Screen());

            // A press on the left side (x 20) goes back one card, to the second principle.
            phone.Press("PrincipleText 0.1 at 20,100");
            Assert.Same(second, cards.SelectedItem);
            phone.Quit();
        }

        [Fact]
        public void PrincipleListIsCreatedFilledAndDeletedButLifePrinciplesStay()
        {
            var phone = StartPastTutorial();
            Tap(phone, "LifeChartTabIcon");
            Tap(phone, "Life principles");
            Tap(phone, "MoreOptionsButton");
            // The built-in Life principles list hides its Delete button in its options popup.
            Assert.False(AppHarness.Opened<PrincipleListOptionsPopup>(phone).FindByName<View>("BtnDelete").IsVisible);
            Tap(phone, "BtnClose");
            phone.Back();

            Tap(phone, "AddPrincipleListRenderer");
            Tap(phone, "Add Principle List");
            var add = AppHarness.Opened<AddPrincipleListPopup>(phone);
            // The add button stays disabled until the list has a name.
            Assert.False(add.FindByName<Button>("BtnAddList").IsEnabled);
            Type(phone, "ListNameEntry Work rules");
            Tap(phone, "BtnAddList");
            // The new list is found by title once the server has created it.
            Assert.True(AppHarness.WaitFor(phone, () => Principles.AllMyPrincipleList.Any(l => l.Title == "Work rules")));
            var list = Principles.AllMyPrincipleList.First(l => l.Title == "Work rules");

            Tap(phone, "Work rules");
            AppHarness.Opened<LifePrinciplesPopup>(phone);
            Tap(phone, "BtnAddPrinciples");
            FillPrinciple(phone, "Finish what I start", "Discipline");
            // The principle is counted in the new list's own collection, not only in the list of
            // all principles.
            Assert.True(AppHarness.WaitFor(phone, () => list.Principles.Count == 1));
            Assert.True(Shows(phone, "\"Finish what I start\""));

            Tap(phone, "MoreOptionsButton");
            Tap(phone, "BtnDelete");
            Tap(phone, "Yes");
            Assert.True(AppHarness.WaitFor(phone, () => PopupManager.FindOpenedPopup<LifePrinciplesPopup>() == null));
            // Deleting the list removes the list object, the principle in it, and the list's title
            // on screen.
            Assert.DoesNotContain(list, Principles.AllMyPrincipleList);
            Assert.Null(Mine("Finish what I start"));
            Assert.DoesNotContain("Work rules", phone.Screen());
            phone.Quit();
        }

        [Fact]
        public void CoreValueShowsItsQuotesAndPrinciplesAndAForeignPrincipleIsCopied()
        {
            var phone = StartPastTutorial();
            Tap(phone, "StatsTabIcon");
            Tap(phone, "Growth");
            // The core value page shows the Growth description once it has loaded.
            Assert.True(Shows(phone, "Becoming a little better each day."));
            Tap(phone, "Quotes");
            // Quotes opens a playlist titled with the core value.
            Assert.NotNull(AppHarness.Opened<PlaylistView>(phone));
            Assert.True(Shows(phone, "#PageTitleLabel \"Growth\""));
            phone.Back();

            Tap(phone, "Principles");
            AppHarness.Opened<LifePrinciplesPopup>(phone);
            // This principle belongs to the core value, not to the user, which is why its options
            // offer a copy and no Delete.
            Tap(phone, "Prepare for hard days");
            AppHarness.Opened<PrinciplePreviewPopup>(phone);
            Tap(phone, "BtnMoreOptions");
            Assert.DoesNotContain("Delete", phone.Screen());
            Tap(phone, "CopyOption");
            // Both steps are kept as offered, so the copy keeps the original title and core value.
            FillPrinciple(phone, null, null);
            Assert.True(AppHarness.WaitFor(phone, () => Mine("Prepare for hard days") != null));
            Assert.Equal("Courage", Mine("Prepare for hard days").CoreValue);
            // The copy is the user's own principle.
            Assert.True(Mine("Prepare for hard days").IsMyPrinciple);
            phone.Quit();
        }

        [Fact]
        public void DecisionNeedsPremiumThenIsScoredKeptInHistoryAndDeleted()
        {
            var phone = StartPastTutorial();
            Tap(phone, "LifeChartTabIcon");
            Tap(phone, "Decisions");
            // Without premium, Decisions opens the conversion popup and no DecisionMakingPopup.
            AppHarness.Opened<PaymentConversionPopup>(phone);
            Assert.Null(PopupManager.FindOpenedPopup<DecisionMakingPopup>());
            // Recorded before the purchase taps so they succeed; cleared in the finally block even
            // if the wait fails.
            CrossInAppBilling.RecordPurchase("premium.yearly");
            try
            {
                Tap(phone, "SUBSCRIBE");
                Tap(phone, "COMPLETE PURCHASE");
                Assert.True(AppHarness.WaitFor(phone, () => UserModel.Instance.FeatureStatus.premium));
            }
            finally
            {
                CrossInAppBilling.ClearPurchases();
            }
            // The purchase can leave several popups stacked. Back is pressed while any popup is
            // open, at most four times, so the loop cannot run on forever.
            for (var i = 0; i < 4 && PopupManager.FindOpenedPopup<Rg.Plugins.Popup.Pages.PopupPage>() != null; i++)
                phone.Back();

            Tap(phone, "Decisions");
            var decision = AppHarness.Opened<DecisionMakingPopup>(phone);
            Type(phone, "DecisionEditor Take the new job offer");
            Tap(phone, "BtnNext");
            var slider = decision.FindByName<SnapProgressBar>("SentimentProgressBar");
            // The sentiment slider is set directly to step 8, not dragged.
            slider.CurrentStep = 8;
            Tap(phone, "BtnNext");
            Tap(phone, "BtnSkip");
            Tap(phone, "BtnNext");
            // The result label is filled after the last step, so the test waits for it to read 13.
            Assert.True(AppHarness.WaitFor(phone, () => decision.FindByName<Label>("ResultLabel").Text == "13"));
            Assert.Equal("of 20", decision.FindByName<Label>("MaxScoreLabel").Text);
            Tap(phone, "FINISH");

            Tap(phone, "Decisions");
            Tap(phone, "HistoryIcon");
            AppHarness.Opened<DecisionHistoryPopup>(phone);
            Tap(phone, "Take the new job offer");
            // The history entry shows the same score of 13 that the decision ended with.
            Assert.Equal("13", AppHarness.Opened<DecisionEntryPopup>(phone).FindByName<LevelProgressBar>("TotalScore").LevelText);
            Tap(phone, "BtnDelete");
            Tap(phone, "Yes");
            // Deletion empties the model's local entry list.
            Assert.True(AppHarness.WaitFor(phone, () => DecisionMakingModel.Instance.Entries.Count == 0));
            // The local list is cleared before fetching, so the empty result checked next comes
            // from the fetch and not from the list just emptied.
            DecisionMakingModel.Instance.Entries = null;
            Assert.Empty(AppHarness.Done(phone, DecisionMakingModel.Instance.FetchHistory()));
            phone.Quit();
        }
    }
}
