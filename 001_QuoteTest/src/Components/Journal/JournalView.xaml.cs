/*
 * Keeps a journal list in step with several singleton models by listening to their events. The
 * constructor fills an observable collection from JournalModel, binds it to JournalList and
 * subscribes the handlers. Removal events delete the matching items from the collection and then
 * ask JournalModel to recompute its per-day entries. Content-update events only redraw the list's
 * renderers. Addition-style events call Populate, which rebuilds at once when the journal tab is
 * visible and otherwise sets a flag that OnSelected consumes later.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using QuoteTest.Scripts.Models.Journal;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Rg.Plugins.Popup.Extensions;

using QuoteTest.Components.ReflectPrinciplesApp;

using Sharpnado.Presentation.Forms.CustomViews;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.ReflectPrinciplesApp.NavigationPages;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Models.Journey;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Messages.Habits;

namespace QuoteTest.Components.Journal
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JournalView : ContentView, IRTabPage
    {
        /// <summary>
        /// Bound as JournalList's ItemsSource. Populate swaps in a new instance, so removal
        /// handlers always act on whichever collection is currently bound.
        /// </summary>
        private ObservableCollection<IJournalEntry>? dataProvider;
        /// <summary>
        /// Set when a rebuild is requested while the journal tab is hidden. Several events missed
        /// while hidden collapse into one rebuild when the tab is next selected.
        /// </summary>
        private bool needToPopulate = false;

        public JournalView()
        {
            InitializeComponent();

            // The first fill runs whether or not the tab is visible, unlike later rebuilds through
            // Populate.
            this.dataProvider = new ObservableCollection<IJournalEntry>(JournalModel.Instance.GetAllEntries());

            this.JournalList.ItemsSource = this.dataProvider;

			PrinciplesModel.Instance.OnDeletedList += this.OnDeletedList;
            PrinciplesModel.Instance.OnDeletedReflection += this.OnDeleteReflection;
            PrinciplesModel.Instance.OnReflectionUpdated += this.OnUpdatedReflection;
            PrinciplesModel.Instance.OnNoteAdded += this.OnAddedPrincipleNote;
            PrinciplesModel.Instance.OnPrincipleDeleted += this.OnDeletedPrinciple;
            PrinciplesModel.Instance.OnQuoteAttached += this.QuoteAttached;
            PrinciplesModel.Instance.OnQuoteDeAttached += this.QuoteDeAttached;

            HabitModel.Instance.OnAddedNote += this.OnHabitNoteAdded;
            HabitModel.Instance.OnDeletedNote += this.OnDeletedHabitNote;
            HabitModel.Instance.OnNoteUpdated += this.OnHabitNoteUpdated;
            HabitModel.Instance.OnLevelUp += this.OnHabitLevelUp;

            MoodsModel.Instance.EntriesUpdated += this.OnMoodEntriesUpdated;
            MoodsModel.Instance.MoodUpdated += this.OnMoodUpdated;

            JourneyModel.Instance.OnMilestoneCompleted += this.OnMilestoneCompleted;
        }

        /// <summary>
        /// Detaches every handler the constructor attached to the four model singletons.
        /// </summary>
        ~JournalView()
        {
			PrinciplesModel.Instance.OnDeletedReflection -= this.OnDeleteReflection;
            PrinciplesModel.Instance.OnReflectionUpdated -= this.OnUpdatedReflection;
            PrinciplesModel.Instance.OnNoteAdded -= this.OnAddedPrincipleNote;
            PrinciplesModel.Instance.OnPrincipleDeleted -= this.OnDeletedPrinciple;
            PrinciplesModel.Instance.OnQuoteAttached -= this.QuoteAttached;
            PrinciplesModel.Instance.OnQuoteDeAttached -= this.QuoteDeAttached;
            PrinciplesModel.Instance.OnDeletedList -= this.OnDeletedList;

            HabitModel.Instance.OnAddedNote -= this.OnHabitNoteAdded;
            HabitModel.Instance.OnDeletedNote -= this.OnDeletedHabitNote;
            HabitModel.Instance.OnNoteUpdated -= this.OnHabitNoteUpdated;
            HabitModel.Instance.OnLevelUp -= this.OnHabitLevelUp;

            MoodsModel.Instance.EntriesUpdated -= this.OnMoodEntriesUpdated;
            MoodsModel.Instance.MoodUpdated -= this.OnMoodUpdated;

            JourneyModel.Instance.OnMilestoneCompleted -= this.OnMilestoneCompleted;
        }

        /// <summary>
        /// Called when this tab becomes selected. It rebuilds only if an event deferred a rebuild
        /// while the tab was hidden.
        /// </summary>
        public void OnSelected()
        {
            if (this.needToPopulate)
            {
                this.Populate();
                this.needToPopulate = false;
            }
        }

        private void OnHabitNoteAdded(HabitNoteWrapper obj)
        {
            this.Populate();
        }

        private void OnHabitLevelUp(HabitWrapper obj)
        {
            this.Populate();
        }

        private void OnHabitNoteUpdated(HabitNoteWrapper obj)
        {
			// The changed note is already in the collection, so only the row visuals are redrawn,
			// with no rebuild.
			this.JournalList.RefreshRenderers();
        }

        private void OnDeletedHabitNote(HabitNoteWrapper obj)
        {
			// Removal matches the wrapper passed by the event. If that wrapper is not in the
			// collection, nothing changes.
			this.dataProvider?.Remove(obj);
        }

        private void OnDeletedList(PrincipleListWrapper list)
        {
            // Reuses the per-principle handler, so the reflections and quotes of each principle
            // are removed and the day entries are recomputed once per principle.
            foreach (var item in list.Principles)
            {
                this.OnDeletedPrinciple(item);
            }
        }

        private void QuoteDeAttached(AttachedQuoteReflection obj)
        {
            this.dataProvider?.Remove(obj);
			// After the removal, JournalModel recalculates its per-day entries from the collection
			// as it now stands.
			JournalModel.Instance.UpdateCurrentEntriesForDays(this.dataProvider);
        }

        /// <summary>
        /// Rebuilds from GetAllEntries instead of inserting a single item, so new entries appear in
        /// whatever order the model returns.
        /// </summary>
        private void Populate()
        {
            if (IsSelected)
			{
                // A new collection instance is created, so ItemsSource has to be rebound to it.
                this.dataProvider = new ObservableCollection<IJournalEntry>(JournalModel.Instance.GetAllEntries());
				this.JournalList.ItemsSource = this.dataProvider;
			}
			else
			{
                this.needToPopulate = true;
			}
        }

        private void QuoteAttached(AttachedQuoteReflection attachedQuoteReflection)
        {
            this.Populate();
        }

        private void OnDeleteReflection(PrincipleReflectionWrapper principleReflectionWrapper)
        {
			this.dataProvider?.Remove(principleReflectionWrapper);
			JournalModel.Instance.UpdateCurrentEntriesForDays(this.dataProvider);
        }

        private void OnUpdatedReflection(PrincipleReflectionWrapper principleReflectionWrapper)
        {
			this.JournalList.RefreshRenderers();
        }

        private void OnAddedPrincipleNote(PrincipleReflectionWrapper principleReflectionWrapper)
        {
			this.Populate();
        }

        private void OnMilestoneCompleted(JourneyMilestoneWrapper obj)
        {
			this.Populate();
        }

        private void OnMoodEntriesUpdated()
        {
            this.Populate();
        }

        private void OnMoodUpdated()
        {
            this.JournalList.RefreshRenderers();
        }

		private void OnDeletedPrinciple(PrincipleWrapper principleWrapper)
		{
            // Reflections and attached quotes are the two kinds of principle-owned entries this
            // view removes. The day recount runs once, after both loops.
            for (var i = 0; i < principleWrapper.Reflections.Count; i++)
            {
                this.dataProvider?.Remove(principleWrapper.Reflections[i]);
            }
            
            for (var i = 0; i < principleWrapper.AttachedQuotes.Count; i++)
            {
                this.dataProvider?.Remove(principleWrapper.AttachedQuotes[i]);
            }

            JournalModel.Instance.UpdateCurrentEntriesForDays(this.dataProvider);
		}

        /// <summary>
        /// Walks main page, then journey selection, then the loaded lazy progress view, then the
        /// switcher's selected lazy view. It returns true only when that view is loaded and holds a
        /// JournalTabView.
        /// </summary>
        private bool IsSelected
        {
            get
            {
                var mainPage = Application.Current.MainPage as MainPage;
			    if (mainPage != null && mainPage.IsJourneySelected
                    && mainPage.LazyProgressView != null
                    && mainPage.LazyProgressView.IsLoaded)
                {
                    var progressView = mainPage.LazyProgressView.Content as ProgressView;
                    if (progressView != null)
                    {
                        // Any missing or unloaded link in this chain, such as a null main page or
                        // an unloaded progress view, falls through to false.
                        var selectedView = progressView.Switcher.GetSelectedView() as ILazyView;
                        if (selectedView != null
                            && selectedView.IsLoaded)
                        {
                            return (selectedView.Content is JournalTabView);
                        }
                    }
                }

                return false;
            }
        }
    }
}
