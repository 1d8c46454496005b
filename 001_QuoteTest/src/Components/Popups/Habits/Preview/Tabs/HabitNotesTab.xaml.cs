/*
 * Shows a habit's notes tab. When the binding context changes it reads the habit, note status and
 * current note, lists the habit's notes, and then either opens the attached add-note form or
 * scrolls to and highlights one note. The add, edit and skip actions switch between the note list
 * and the form. Submitting adds a new note or updates the edited one through HabitModel, then
 * fades the list back in. SetupAddNoteForm attaches the form and hooks its two events;
 * RemoveAddForm unhooks them. GoToReflectionTextState uses AddNoteForm without a null check, so a
 * form must be attached before any path reaches it.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Components.Habits;
using QuoteTest.Components.Popups.Habits.Preview.Tabs.Renderers;
using QuoteTest.Components.Popups.Principles.PreviewPopup;
using QuoteTest.Components.Popups.Principles.PreviewPopup.Renderers;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Habits.Preview.Tabs
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HabitNotesTab : ContentView, IHabitPopupTab
    {
        private HabitWrapper habitWrapper;
        private NoteStatus noteStatus;
        /// <summary>
        /// Null means the form is writing a new note; non-null means this note is being edited.
        /// Skip, submit and the add button reset it to null.
        /// </summary>
        private HabitNoteWrapper currentNote;
        public AddNoteForm AddNoteForm { get; set; }
        public HabitNotesTab()
        {
            InitializeComponent();
        }

        public void SetupAddNoteForm(AddNoteForm addNoteForm)
        {
            AddNoteForm = addNoteForm;
            AddNoteForm.OnSkipClicked += AddNoteForm_OnOnSkipClicked;
            AddNoteForm.OnSubmitClicked += AddNoteForm_OnOnSubmitClicked;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var tabBindingContext = (BindingContext as HabitPreviewBindingContext);

            // Any other context type, including null, leaves the view untouched.
            if (tabBindingContext == null) return;

            habitWrapper = (tabBindingContext).HabitWrapper;

            noteStatus = (tabBindingContext).NoteStatus;
            currentNote = (tabBindingContext).CurrentNote;
            
            UpdateView();
        }

        private void UpdatePrincipleRenderer()
        {
            MainHabitRenderer.BindingContext = habitWrapper;
        }

        private void UpdateView()
        {
            UpdatePrincipleRenderer();
            // Hides the form and re-enables input on the list before preview mode shows it again.
            PrepareIfReflectionNeeded();

            GoToPreviewMode();
            
            // ForceAddNote opens the form, editing currentNote if the context supplied one.
            // Highlight needs a non-null note; any other status stays in preview mode.
            if (noteStatus == NoteStatus.ForceAddNote)
            {
                ForceAddNote();
            }
            else if(noteStatus == NoteStatus.Highlight && currentNote != null)
            {
                // The highlight runs on the main thread after a 500 ms delay, once preview mode
                // has assigned the note list.
                TaskUtil.InvokeOnMainThread(() => HighlightReflection(currentNote), 500);
            }
        }

        private void ForceAddNote()
        {
            GoToReflectionTextState();
        }

        private void GoToPreviewMode()
        {
            PreviousReflections.Opacity = 1f;
            NoteList.ItemsSource = habitWrapper.Notes;
            PreviousReflections.IsVisible = true;

            BtnAddNote.IsEnabled = true;
            BtnAddNote.IsVisible = true;
        }


        private void PrepareIfReflectionNeeded()
        {
            PreviousReflections.Opacity = 1f;
            if (AddNoteForm != null)
            {
                AddNoteForm.IsEnabled = false;
                AddNoteForm.IsVisible = false;
            }

            PreviousReflections.IsEnabled = true;
            PreviousReflections.InputTransparent = false;
            NoteList.InputTransparent = false;
        }

        private void GoToReflectionTextState()
        {
            BtnAddNote.IsVisible = false;

            AddNoteForm.IsVisible = true;
            PreviousReflections.IsVisible = false;

            var showPublicToggle = false;
            var toggleValue = false;
            
            // The public toggle appears only once the feed feature is unlocked; otherwise it is
            // hidden and false.
            if (ProgressionUtil.IsFeatureUnlocked(FeatureId.Feed))
            {
                showPublicToggle = true;
                // An edited note keeps its own IsPublic value, while a new note (currentNote null)
                // starts from the app-wide default.
                toggleValue = currentNote?.IsPublic ?? AppMechanics.Instance.feedSettings.defautlShareToFeedToggleValue;
            }
            
            // A new note passes a null description, so the form opens without existing text.
            AddNoteForm.Show(currentNote?.Description, showPublicToggle, toggleValue);
        }

        private void AddNoteForm_OnOnSkipClicked(object sender, EventArgs e)
        {
            currentNote = null;
            AddNoteForm.IsVisible = false;
            GoToPreviewMode();
        }

        private async void AddNoteForm_OnOnSubmitClicked(object sender, EventArgs e)
        {
            await UpdateNote();
        }

        private void HabitNoteRenderer_OnOnEditClicked(object sender, HabitNoteWrapper e)
        {
            currentNote = e;
            GoToReflectionTextState();
        }
        
        private void BtnAddNote_OnClicked(object sender, EventArgs e)
        {
            currentNote = null;
            GoToReflectionTextState();
        }

        private async void HighlightReflection(HabitNoteWrapper habitNoteWrapper)
        {
            // Scrolls first, then waits 200 ms before looking up the row. If GetElement returns
            // nothing or something other than a HabitNoteRenderer, no highlight happens.
            NoteList.ScrollTo(habitNoteWrapper, -1, ScrollToPosition.MakeVisible);
            await Task.Delay(200);

            if (NoteList.GetElement(habitNoteWrapper) is HabitNoteRenderer habitNoteRenderer)
            {
                habitNoteRenderer.Highlight();
            }
        }

        private async Task UpdateNote()
        {
            var note = AddNoteForm.TextEntry;
            var toggle = AddNoteForm.ToggleState;
            
            if (currentNote == null)
            {
                await HabitModel.Instance.AddNoteToHabit(habitWrapper, note, toggle);
            }
            else
            {
                // The model is called only on a real change. For example, the same text with the
                // same public flag skips the update, though currentNote is still cleared.
                if (toggle != currentNote.IsPublic || !note.Equals(currentNote.Description))
                {
                    HabitModel.Instance.UpdateHabitNote(currentNote, note, toggle);
                    if (NoteList.ItemsSource != null)
                    {
                        NoteList.RefreshRenderers();
                    }
                }
                currentNote = null;
            }

            NoteList.ItemsSource = habitWrapper.Notes;
            // The list starts fully transparent and fades to opacity 1 over 400 ms while the form
            // hides.
            PreviousReflections.Opacity = 0f;
            PreviousReflections.IsVisible = true;
            PreviousReflections.IsEnabled = true;
                
            var fadeInView = PreviousReflections.FadeTo(1f, 400, Easing.SinInOut);
            AddNoteForm.Hide();
            
            await Task.WhenAll(fadeInView);

            // Input and the final preview state are restored only after the fade finishes.
            PreviousReflections.InputTransparent = false;
            NoteList.InputTransparent = false;
            AddNoteForm.IsVisible = false;
            GoToPreviewMode();

        }
        
        public void RemoveAddForm()
        {
            // Unhooking stops the detached form from calling back into this tab.
            AddNoteForm.OnSkipClicked -= AddNoteForm_OnOnSkipClicked;
            AddNoteForm.OnSubmitClicked -= AddNoteForm_OnOnSubmitClicked;
            AddNoteForm = null;
        }

        public void OnHabitUpdated()
        {
            // Refreshes only the main habit renderer, not the note list.
            MainHabitRenderer.Refresh();
        }
    }
}
