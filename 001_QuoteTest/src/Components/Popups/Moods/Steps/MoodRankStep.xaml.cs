/*
 * A carousel step where the user picks a mood rank by tapping one of the renderers in MoodsHolder,
 * and a tap advances the carousel at once. Prepare re-highlights the rank already stored on a
 * MoodEntryMsg context. BeforeHide writes the tapped icon's integer value back onto that entry.
 * PreloadImages sets the background, refreshes the renderers and loads the question text from the
 * mood settings.
 */
#pragma warning disable 108

using QuoteTest.Components.Popups.Moods.Steps.Renderers;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Moods;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Moods.Steps
{
    using System.CodeDom.Compiler;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoodRankStep : BaseCarouselStep
    {
        /// <summary>
        /// Last tapped icon; until a tap it keeps the enum default, whose integer value is 0.
        /// </summary>
        private MoodIcon moodIcon;

        public MoodRankStep()
        {
            InitializeComponent();
        }

        /// <summary>
        /// No next-button view is returned, since a tap on a renderer advances the step.
        /// </summary>
        protected override View BtnNextView => null;

        public override void PreloadImages(int stepIndex)
        {
            base.PreloadImages(stepIndex);
            BackgroundImage.Source = "mood_rank_step_1.png";
            foreach (View child in MoodsHolder.Children)
            {
                if (child is IRefreshableRenderer refreshable)
                {
                    refreshable.Refresh();
                }
            }
            MoodQuestionLabel.Text = AppMechanics.Instance.moodsSettings.MoodRankQuestion;
        }

        public override void Prepare(object context, int stepIndex)
        {
            base.Prepare(context, stepIndex);
            // A rank of 0 or less counts as not chosen, so the renderers' current selection is
            // left as it is.
            if (context is MoodEntryMsg entry && entry.moodRank > 0)
            {
                var selectedIcon = (MoodIcon)entry.moodRank;
                foreach (View child in MoodsHolder.Children)
                {
                    if (child is MoodRankRenderer renderer)
                    {
                        // Every renderer is deselected first so that only the match ends up
                        // selected.
                        renderer.Deselect();
                        if (renderer.MoodIcon == selectedIcon)
                        {
                            renderer.Select();
                        }
                    }
                }
            }
        }

        public override void BeforeHide(object bindingContext)
        {
            base.BeforeHide(bindingContext);
            if (bindingContext is MoodEntryMsg entry)
            {
                int rank = (int)moodIcon;
                // Leaving without a tap gives rank 0, so the entry keeps its earlier rank.
                if (rank > 0)
                {
                    entry.moodRank = rank;
                }
            }
        }

        private void MoodRankRenderer_OnOnTapped(object sender, MoodIcon e)
        {
            // The icon is stored before advancing so the choice is already set when the step moves
            // on.
            moodIcon = e;
            Next();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (WidthProperty.PropertyName.Equals(propertyName))
            {
                // Height follows width at a ratio of 1.72, e.g. width 300 gives height 516.
                BackgroundImage.WidthRequest = Width;
                BackgroundImage.HeightRequest = Width * 1.72;
            }
        }
    }
}
