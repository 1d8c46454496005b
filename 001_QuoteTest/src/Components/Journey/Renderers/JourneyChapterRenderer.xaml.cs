/*
 * Shows one journey chapter from a JourneyChapterWrapper binding context: header colour, chapter
 * number, name, a coming-soon label and a grid with one milestone renderer per milestone. A new
 * binding context rebuilds the milestone list, reusing grid children by index. Refresh only
 * updates the header and refreshes the visible milestone renderers. Any other kind of binding
 * context leaves the view unchanged.
 */
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models.Journey;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Journey.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JourneyChapterRenderer : ContentView, IRefreshableRenderer
    {
        public JourneyChapterRenderer()
        {
            InitializeComponent();
        }
        
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            RefreshInternal(false);
        }

        public void Refresh()
        {
            RefreshInternal(true);
        }
        
        private void RefreshInternal(bool isOnlyRefresh)
        {
            if (BindingContext is JourneyChapterWrapper journeyChapterWrapper)
            {
                UpdateView(journeyChapterWrapper, isOnlyRefresh);
            }
        }

        private void UpdateView(JourneyChapterWrapper journeyChapterWrapper, bool isOnlyRefresh)
        {
            // A dynamic resource makes the background follow the resource stored under the
            // chapter's key, not a colour fixed at this point.
            MainHolder.SetDynamicResource(BackgroundColorProperty, journeyChapterWrapper.Settings.backgroundColorKey);

            // The converted chapter number fills the {0} placeholder after "Chapter".
            ChapterNumber.Text = "Chapter {0}".SwapPlaceholders(RomanNumberUtil.ToRomanNumber(journeyChapterWrapper.ChapterNumber));
            ChapterName.Text = journeyChapterWrapper.Settings.name;

            ComingSoonLabel.IsVisible = journeyChapterWrapper.Settings.comingSoon;
            
            // A new binding context can bring a different milestone list, so renderers are
            // rebound; a plain refresh keeps the current bindings.
            if (!isOnlyRefresh)
            {
                InitializeMilestones(journeyChapterWrapper);
            }
            else
            {
                foreach (var child in MilestoneHolder.Children)
                {
                    // Renderers hidden as leftovers from a longer earlier list are skipped.
                    if (child.IsVisible && child is IRefreshableRenderer renderer)
                    {
                        renderer.Refresh();
                    }
                }
            }
        }

        private void InitializeMilestones(JourneyChapterWrapper journeyChapterWrapper)
        {
            for (int i = 0; i < journeyChapterWrapper.Milestones.Count; ++i)
            {
                var journeyMilestoneWrapper = journeyChapterWrapper.Milestones[i];
                JourneyMilestoneRenderer journeyMilestoneRenderer = null;
                // Existing children are reused by position; a child that is not a
                // JourneyMilestoneRenderer stays as it is and gets no separator setting.
                if (i < MilestoneHolder.Children.Count)
                {
                    journeyMilestoneRenderer = MilestoneHolder.Children[i] as JourneyMilestoneRenderer;
                    if (journeyMilestoneRenderer != null)
                    {
                        journeyMilestoneRenderer.BindingContext = journeyMilestoneWrapper;
                        journeyMilestoneRenderer.IsVisible = true;
                    }
                }
                else
                {
                    // When i equals the child count, one auto-height row is added and the new
                    // renderer is placed in it at row i.
                    journeyMilestoneRenderer = new JourneyMilestoneRenderer();
                    
                    MilestoneHolder.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });

                    Grid.SetRow(journeyMilestoneRenderer, i);
                    MilestoneHolder.Children.Add(journeyMilestoneRenderer);

                    journeyMilestoneRenderer.BindingContext = journeyMilestoneWrapper;
                }

                if (journeyMilestoneRenderer != null)
                {
                    // Every milestone but the last shows a separator; with 3 milestones, rows 0
                    // and 1 show one and row 2 does not.
                    journeyMilestoneRenderer.SeparatorVisible = i < journeyChapterWrapper.Milestones.Count - 1;
                }
            }

            // Extra children are hidden, not removed, so they can be reused later; after 5
            // milestones then 3, children 3 and 4 are hidden.
            for (int i = journeyChapterWrapper.Milestones.Count; i < MilestoneHolder.Children.Count; ++i)
            {
                MilestoneHolder.Children[i].IsVisible = false;
            }
        }
    }
}
