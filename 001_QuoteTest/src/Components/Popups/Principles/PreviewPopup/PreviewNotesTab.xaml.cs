/*
 * Shows a principle's notes (reflections) in a list and swaps to an externally supplied add-note
 * form to create or edit one. A PreviewBindingContext supplies the principle, the current
 * reflection and a note status. The status decides whether the form opens at once, or an existing
 * reflection is scrolled to and highlighted. SetupAddNoteForm must run before any path that opens
 * the form, since those paths use AddNoteForm without a null check. currentReflection is the
 * shared state: null means submitting creates a note, and non-null means submitting edits that
 * reflection.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities.Extensions;
using QuoteTest.Components.Popups.Principles.PreviewPopup.Renderers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Principles;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Popups.Principles.PreviewPopup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreviewNotesTab : ContentView
    {
        private NoteStatus noteStatus;
        private PrincipleWrapper principle;
        /// <summary>
        /// The reflection being highlighted or edited. It is null while a new note is written, and
        /// it is reset to null after an edit is submitted or the form is skipped.
        /// </summary>
        private PrincipleReflectionWrapper currentReflection;

        public PreviewNotesTab()
        {
            InitializeComponent();
            EmptyNotesDescription.Text = "You do not have any notes.\n" + "Notes improves reflections on your principles and decisions.";
        }

        public AddNoteForm AddNoteForm { get; set; }
        #region Setup

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Only a PreviewBindingContext triggers a rebuild; any other context leaves the
            // previous principle and status in place.
            if (BindingContext is PreviewBindingContext previewBindingContext)
            {
                principle = previewBindingContext.PrincipleWrapper;
                currentReflection = previewBindingContext.CurrentReflection;
                noteStatus = previewBindingContext.NoteStatus;
                UpdateView();
            }
        }

        private void UpdateView()
        {
            // Resets the form and list first, so the branches below always start from the preview
            // layout.
            PrepareIfReflectionNeeded();
            GoToPreviewMode();
            // ForceAddNote wins over highlighting, and Highlight does nothing when no reflection
            // was passed in.
            if (noteStatus == NoteStatus.ForceAddNote)
            {
                ForceAddNote();
            }
            else if (noteStatus == NoteStatus.Highlight && currentReflection != null)
            {
                TaskUtil.InvokeOnMainThread(() =>
                {
                    HighlightReflection(currentReflection);

                }, 500);
            }
        }
         
        private async void HighlightReflection(PrincipleReflectionWrapper reflection)
        {
            var reflectionList = ReflectionList;
            reflectionList.ScrollTo(reflection, -1, position: ScrollToPosition.MakeVisible, animate: true);
            // Waits 200 ms after starting the animated scroll before looking up the row. If
            // GetElement returns null or another type, nothing is highlighted.
            await Task.Delay(200);

            var uiReflection = ReflectionList.GetElement(reflection) as ReflectionComponent;
            uiReflection?.Highlight();
        }

        private void ForceAddNote()
        {
            GoToReflectionTextState();
        }

        private void GoToPreviewMode()
        {
            PreviousReflections.Opacity = 1;
            ReflectionList.ItemsSource = principle.Reflections;
            // For someone else's principle, the list is shown only when it has at least one
            // reflection.
            PreviousReflections.IsVisible = principle.IsMyPrinciple || principle.Reflections.Count > 0;
            // Example: for your own principle with status Highlight, the button is shown and row 1
            // gets 50 units. With ViewNotes or HideAddNote, or for another person's principle, the
            // button is hidden and row 1 collapses to 0.
            var shouldShowFab = principle.IsMyPrinciple && noteStatus != NoteStatus.HideAddNote && noteStatus != NoteStatus.ViewNotes;
            BtnAddNote.IsEnabled = shouldShowFab;
            BtnAddNote.IsVisible = shouldShowFab;
            MainHolder.RowDefinitions[1] = new RowDefinition { Height = shouldShowFab ? 50 : 0 };
        }

        private void PrepareIfReflectionNeeded()
        {
            PreviousReflections.Opacity = 1;
            // The binding context can arrive before SetupAddNoteForm has attached the form, hence
            // this check.
            if (AddNoteForm != null)
            {
                AddNoteForm.IsEnabled = false;
                AddNoteForm.IsVisible = false;
            }
            PreviousReflections.IsEnabled = true;
            PreviousReflections.InputTransparent = false;
            ReflectionList.InputTransparent = false;
        }

        #endregion
        //OnClick
        #region onClick

        private void OnAddNoteClicked(object sender, EventArgs e)
        {
            currentReflection = null;
            GoToReflectionTextState();
        }

        private void ReflectionComponent_OnEditClicked(object sender, PrincipleReflectionWrapper e)
        {
            currentReflection = e;
            GoToReflectionTextState();
        }

        private void GoToReflectionTextState()
        {
            BtnAddNote.IsVisible = false;
            PreviousReflections.IsVisible = false;
            bool feedUnlocked = false;
            bool shareToFeedToggleState = false;
            // If the Feed feature is locked, the share toggle stays off and is reported as locked.
            // Otherwise an edit keeps the reflection's own public flag, and a new note takes the
            // app-wide default.
            if (ProgressionUtil.IsFeatureUnlocked(FeatureId.Feed))
            {
                feedUnlocked = true;
                shareToFeedToggleState = currentReflection?.ReflectionPublic ?? AppMechanics.Instance.feedSettings.defautlShareToFeedToggleValue;
            }
            AddNoteForm.IsVisible = true;
            AddNoteForm.Show(currentReflection?.Description, feedUnlocked, shareToFeedToggleState);
        }

        private async Task FinishReflection()
        {
            string content = AddNoteForm.TextEntry;
            bool shareToFeedToggleState = AddNoteForm.ToggleState;
            if (currentReflection == null)
            {
                //Create
                await PrinciplesModel.Instance.AddNoteOnPrinciple(principle, content, shareToFeedToggleState);
            }
            else
            {
                // Saves only when the text or the share flag changed; an unchanged edit just
                // clears currentReflection.
                if (shareToFeedToggleState != currentReflection.ReflectionPublic ||
                    !content.Equals(currentReflection.Description))
                {
                    currentReflection.Update(content, shareToFeedToggleState);
                    await PrinciplesModel.Instance.UpdateReflection(currentReflection);
                    if (ReflectionList.ItemsSource != null)
                    {
                        // Redraws the existing rows so the edited reflection shows its new text.
                        ReflectionList.RefreshRenderers();
                    }
                }

                currentReflection = null;
            }

            // Reassigns the source so a newly added note appears. The list then starts invisible
            // and fades in over 400 ms while the form hides.
            ReflectionList.ItemsSource = principle.Reflections;
            PreviousReflections.Opacity = 0;
            PreviousReflections.IsVisible = true;
            PreviousReflections.IsEnabled = true;

            Task<bool> fadeFrameRequest = PreviousReflections.FadeTo(1, 400, Easing.SinInOut);
            AddNoteForm.Hide();
            await Task.WhenAll(fadeFrameRequest);

            PreviousReflections.InputTransparent = false;
            ReflectionList.InputTransparent = false;
            // Hides the form only after the fade finishes. GoToPreviewMode then recomputes the add
            // button and row height.
            AddNoteForm.IsVisible = false;

            GoToPreviewMode();
        }

        #endregion


        #region LinkedView

        /// <summary>
        /// Skipping discards the entered text without saving anything.
        /// </summary>
        private void AddNoteForm_OnOnSkipClicked(object sender, EventArgs e)
        {
            currentReflection = null;
            AddNoteForm.IsVisible = false;
            GoToPreviewMode();
        }

        /// <summary>
        /// FinishReflection is awaited inside an async void handler, so any exception it throws is
        /// not caught here.
        /// </summary>
        private async void AddNoteForm_OnOnSubmitClicked(object sender, EventArgs e)
        {
            await FinishReflection();
        }
        #endregion


        /// <summary>
        /// Pair each call with RemoveAddForm, which unsubscribes these same two handlers and drops
        /// the reference.
        /// </summary>
        public void SetupAddNoteForm(AddNoteForm addNoteForm)
        {
            AddNoteForm = addNoteForm;
            AddNoteForm.OnSkipClicked += AddNoteForm_OnOnSkipClicked;
            AddNoteForm.OnSubmitClicked += AddNoteForm_OnOnSubmitClicked;
        }

        public void RemoveAddForm()
        {
            AddNoteForm.OnSkipClicked -= AddNoteForm_OnOnSkipClicked;
            AddNoteForm.OnSubmitClicked -= AddNoteForm_OnOnSubmitClicked;
            AddNoteForm = null;
        }
    }
}
