/*
 * Shows one question-and-answer pair from a mood journal entry, with MoodEntryFormType choosing
 * which pair. Whenever the binding context changes, Refresh reads it as a MoodEntryWrapper.
 * UpdateView then dispatches to the matching updater, which fills the question from the app's mood
 * settings and the answer from the entry. The feelings, activities and open-ended updaters hide
 * the whole view when the entry has nothing for them; the mood-rank updater always fills both
 * labels.
 */
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Journal.Renderers.MoodEntry
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoodEntryForm : ContentView,IRefreshableRenderer
    {

        /// <summary>
        /// Set this before binding; if it is none of the four values tested in UpdateView, nothing
        /// is updated.
        /// </summary>
        public MoodEntryFormType MoodEntryFormType { get; set; }

        public MoodEntryForm()
        {
            InitializeComponent();

         }

         protected override void OnBindingContextChanged()
         {
             base.OnBindingContextChanged();
             Refresh();
         }

        public void UpdateView(MoodEntryWrapper moodEntryWrapper)
        {
            if (MoodEntryFormType == MoodEntryFormType.Activities)
            {
                UpdateActivitiesView(moodEntryWrapper);
            }
            else if (MoodEntryFormType == MoodEntryFormType.Feelings)
            {
                UpdateFeelingsView(moodEntryWrapper);
            }
            else if (MoodEntryFormType == MoodEntryFormType.MoodRank)
            {
                UpdateMoodRank(moodEntryWrapper);
            }
            else if (MoodEntryFormType == MoodEntryFormType.OpenEndQuestion)
            {
                UpdateOpenEndedQuestion(moodEntryWrapper);
            }
        }

        private void UpdateFeelingsView(MoodEntryWrapper moodEntryWrapper)
        {
            if (!moodEntryWrapper.FeelingsValue.IsNullOrEmpty())
            {
                IsVisible = true;
                QuestionLabel.Text = AppMechanics.Instance.moodsSettings.FeelingQuestion;
                // Feelings are formatted with the same list converter as activities.
                AnswerLabel.Text =   MoodEntryWrapper.ConvertListOfActivities(moodEntryWrapper.FeelingsValue);
            }
            else
            {
                IsVisible = false;
            }
        }

        private void UpdateActivitiesView(MoodEntryWrapper moodEntryWrapper)
        {
            if (!moodEntryWrapper.ActivityValues.IsNullOrEmpty())
            {
                IsVisible = true;
                QuestionLabel.Text = AppMechanics.Instance.moodsSettings.ActivityQuestion;
                AnswerLabel.Text = MoodEntryWrapper.ConvertListOfActivities(moodEntryWrapper.ActivityValues);
            }
            else
            {
                IsVisible = false;
            }
        }

        /// <summary>
        /// Unlike the other updaters, this one leaves IsVisible unchanged.
        /// </summary>
        private  void UpdateMoodRank(MoodEntryWrapper moodEntryWrapper)
        {
            QuestionLabel.Text = AppMechanics.Instance.moodsSettings.MoodRankQuestion;
            // The rank goes into the {0} slot over a fixed scale of 5, so a rank of 4 shows 4/5.
            AnswerLabel.Text = "{0}/5".SwapPlaceholders(moodEntryWrapper.MoodRank );
        }


        private void UpdateOpenEndedQuestion(MoodEntryWrapper moodEntryWrapper)
        {
            // Only null or empty hides the view, so a whitespace-only comment is still shown.
            if (!string.IsNullOrEmpty(moodEntryWrapper.OpenEndComment))
            {
                IsVisible = true;
                QuestionLabel.Text = AppMechanics.Instance.moodsSettings.OpenEndCommentQuestion;
                AnswerLabel.Text = moodEntryWrapper.OpenEndComment;
            }
            else
            {
                IsVisible = false;
            }
        }

        /// <summary>
        /// Also exposed through IRefreshableRenderer, so callers can re-render without replacing
        /// the binding context.
        /// </summary>
        public void Refresh()
        {
            // A null context or one of any other type is ignored, leaving labels and visibility as
            // they were.
            var moodEntryWrapper = BindingContext as MoodEntryWrapper;
            if (moodEntryWrapper != null) UpdateView(moodEntryWrapper);
        }
    }
}
