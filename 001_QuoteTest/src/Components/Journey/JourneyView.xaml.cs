/*
 * Lays out one auto-sized row per chapter wrapper of the shared journey model, then brings the
 * current milestone into view by scrolling to it and fading it in. The constructor subscribes to
 * the model's update and completion events and the finalizer unsubscribes. Updates refresh every
 * chapter renderer, and completions rerun the scroll and fade unless IgnoreEvents is set. The
 * current milestone lookup treats chapter and milestone numbers as one-based child indexes.
 */
using QuoteTest.Components.Journey.Renderers;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Journey;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Journey
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JourneyView : ContentView
    {

        /// <summary>
        /// When true, milestone completions no longer trigger ShowNext, while model updates still
        /// refresh the chapters.
        /// </summary>
        public bool IgnoreEvents;

        ~JourneyView()
        {
            JourneyModel.Instance.MilestonesUpdated -= OnMilestonesUpdated;
            JourneyModel.Instance.OnMilestoneCompleted -= OnMilestoneCompleted;
        }

        private void OnMilestoneCompleted(JourneyMilestoneWrapper obj)
        {
            if (IgnoreEvents)
            {
                return;
            }

            // ShowNext is not awaited, so the handler returns before the delay, scroll and fade
            // finish.
            ShowNext();
        }

        public JourneyView()
        {
            InitializeComponent();
            InitializeView();

            JourneyModel.Instance.MilestonesUpdated += OnMilestonesUpdated;
            JourneyModel.Instance.OnMilestoneCompleted += OnMilestoneCompleted;
        }

        private void OnMilestonesUpdated()
        {
            Refresh();
        }

        private void InitializeView()
        {
            ChapterHolder.Children.Clear();

            var chapters = JourneyModel.Instance.ChapterWrappers;
            for (int i = 0; i < chapters.Count; i++)
            {
                var chapter = new JourneyChapterRenderer();
                chapter.BindingContext = chapters[i];

                Grid.SetRow(chapter, i);

                // Row i matches the Grid.SetRow index above, so the chapter order in the children
                // equals the row order used by GetCurrentRenderer.
                ChapterHolder.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });

                ChapterHolder.Children.Add(chapter);
            }

            // Until the journey tutorial step is completed, the current milestone is only dimmed,
            // with no scroll or fade.
            if (TutorialModel.Instance.IsCompleted(TutorialStepType.ShowJourney))
            {
                ShowNext();
            }
            else
            {
                PrepareForIntroductionTutorial();
            }
        }

        private void PrepareForIntroductionTutorial()
        {
            var milestoneRenderer = GetCurrentRenderer();
            if (milestoneRenderer == null)
            {
                return;
            }

            milestoneRenderer.Opacity = 0.2;
        }

        public async Task ShowNext(uint lenght = 1000)
        {
            await Task.Delay(500);

            var milestoneRenderer = GetCurrentRenderer();
            if (milestoneRenderer == null)
            {
                return;
            }
            milestoneRenderer.Opacity = 0.2;

            // Leaves the milestone 10 units below the top edge after scrolling for lenght
            // milliseconds, then fades it from 0.2 to full opacity in 400 ms.
            var pos = MainScrollView.GetScrollPositionForElement(milestoneRenderer, ScrollToPosition.Start);
            await AnimationUtils.ScrollToVertically(MainScrollView, new Point(pos.X, pos.Y - 10), lenght, Easing.SinOut);

            await milestoneRenderer.FadeTo(1, 400);
        }

        public JourneyMilestoneRenderer GetCurrentRenderer()
        {
            var milestone = JourneyModel.Instance.CurrentMilestone;
            if (milestone == null)
            {
                return null;
            }

            // For example, ChapterNumber 2 with MilestoneNumber 3 resolves to the third milestone
            // child of the second chapter child, and a number of zero or past the child count
            // gives null.
            var chapterRenderer = milestone.ChapterNumber > 0 && milestone.ChapterNumber <= ChapterHolder.Children.Count
                ? ChapterHolder.Children[milestone.ChapterNumber - 1] as JourneyChapterRenderer
                : null;

            if (chapterRenderer == null)
            {
                return null;
            }

            return milestone.MilestoneNumber > 0 && milestone.MilestoneNumber <= chapterRenderer.MilestoneHolder.Children.Count
                ? chapterRenderer.MilestoneHolder.Children[milestone.MilestoneNumber - 1] as JourneyMilestoneRenderer
                : null;
        }

        private void Refresh()
        {
            foreach (var child in ChapterHolder.Children)
            {
                if (child is JourneyChapterRenderer renderer)
                {
                    renderer.Refresh();
                }
            }
        }

        public void ScrollToEnd()
        {
            if (ChapterHolder.Children.Count > 0)
            {
                // Jumps without animation to the end of the last chapter, and the returned task is
                // not awaited.
                MainScrollView.ScrollToAsync(ChapterHolder.Children[ChapterHolder.Children.Count - 1], ScrollToPosition.End, false);
            }
        }
    }
}
