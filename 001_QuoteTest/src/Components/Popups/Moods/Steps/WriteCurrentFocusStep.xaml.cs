/*
 * A carousel step for typing a free-text comment on a mood entry, titled from the mood settings.
 * Prepare loads any saved comment from the MoodEntryMsg into the editor, Show focuses the editor,
 * and BeforeHide writes the trimmed text back to the message.
 */
using System;
using QuoteTest.Scripts.Messages.AppMechanics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Messages.Moods;

namespace QuoteTest.Components.Popups.Moods.Steps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WriteCurrentFocusStep : Utilities.NonScrollableCarousel.BaseCarouselStep
    {
        public WriteCurrentFocusStep()
        {
            InitializeComponent();
            Title.Text = AppMechanics.Instance.moodsSettings.OpenEndCommentQuestion;
        }

        protected override global::Xamarin.Forms.View BtnNextView { get => BtnNext; }

        private void NextIcon_OnOnTapped(object sender, EventArgs e)
        {
            Next();
        }

        public override void Show(object bindingContext)
        {
            base.Show(bindingContext);
            EditorFocus.Focus();
        }

        public override void Prepare(object context, int stepIndex)
        {
            base.Prepare(context, stepIndex);
            // Only a non-empty stored comment replaces the editor text, so an empty one leaves
            // whatever the editor already held.
            if (context is MoodEntryMsg message && !string.IsNullOrEmpty(message.openEndComment))
            {
                EditorFocus.Text = message.openEndComment;
            }
        }

        public override void BeforeHide(object bindingContext)
        {
            base.BeforeHide(bindingContext);
            // Null or whitespace-only input is skipped, so it never clears a comment saved
            // earlier; for example, "  hi " is stored as "hi".
            if (bindingContext is MoodEntryMsg message && EditorFocus.Text != null && !string.IsNullOrEmpty(EditorFocus.Text.Trim()))
            {
                message.openEndComment = EditorFocus.Text.Trim();
            }
        }
    }
}
