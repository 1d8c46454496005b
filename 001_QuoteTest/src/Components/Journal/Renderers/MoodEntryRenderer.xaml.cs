/*
 * Displays one journal mood entry. When the binding context changes, or Refresh is called, a
 * MoodEntryWrapper context sets the mood label and icon from the app's mood settings and is passed
 * to the feelings, activity and open-question forms. Tapping the view opens a preview popup for
 * the same entry.
 */
using QuoteTest.Components.Popups.Moods;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models.Moods;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Journal.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoodEntryRenderer : ContentView, IRefreshableRenderer
    {
        public MoodEntryRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A context that is not a MoodEntryWrapper is ignored, so the view keeps its previous
            // content.
            Refresh();
        }

        private void UpdateView(MoodEntryWrapper moodEntryWrapper)
        {
            // MoodRank is cast straight to MoodIcon, so a rank is looked up as the MoodIcon with
            // the same numeric value.
            MoodInfo moodInfo = AppMechanics.Instance.moodsSettings.GetByMoodIconId((MoodIcon)moodEntryWrapper.MoodRank);

            if (moodInfo != null)
            {
                MoodLabel.Text = moodInfo.Name;
                MoodIcon.Glyph = moodInfo.Icon;
            }
            else
            {
                // The icon glyph is left as it was.
                MoodLabel.Text = "Unknown mood";
            }

            FeelingsForm.UpdateView(moodEntryWrapper);
            ActivityForm.UpdateView(moodEntryWrapper);
            OpenQuestionForm.UpdateView(moodEntryWrapper);

            // This sits after the three form updates so that it reads their visibility as those
            // calls leave it.
            Separator.IsVisible = ActivityForm.IsVisible || FeelingsForm.IsVisible || OpenQuestionForm.IsVisible;
        }

        public void Refresh()
        {
            if (BindingContext is MoodEntryWrapper src)
            {
                UpdateView(src);
            }
        }

        public void HideFrame()
        {
            MainFrame.CornerRadius = 0;
            MainFrame.HasShadow = false;
            MainFrame.BorderColor = Color.Transparent;
        }

        private async void OnTapped(object sender, EventArgs e)
        {
            // A context that is not a MoodEntryWrapper reaches Show as null.
            await Popups.Moods.MoodEntryPreviewPopup.Show(this.BindingContext as MoodEntryWrapper);
        }
    }
}
