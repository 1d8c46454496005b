/*
 * Renders one journey milestone card from a JourneyMilestoneWrapper binding context. The card is
 * redrawn whenever the context changes or Refresh is called. UpdateView fills the labels and image
 * and picks theme colors through dynamic resource keys. It then chooses an unlocked or a locked
 * layout by comparing the milestone with JourneyModel.Instance.CurrentMilestone. RemoveFrame
 * flattens the card's frame and hides its progress area.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Models.Journey;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Components.Journey.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JourneyMilestoneRenderer : ContentView, IRefreshableRenderer
    {
        /// <summary>
        /// Forwards straight to the Separator element's visibility, with no backing field.
        /// </summary>
        public bool SeparatorVisible { get => Separator.IsVisible; set => Separator.IsVisible = value; }

        public JourneyMilestoneRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Redraws immediately for the new context; a context of any other type leaves the
            // previous values on screen.
            Refresh();
        }

        public void Refresh()
        {
            if (BindingContext is JourneyMilestoneWrapper bindingContext)
            {
                UpdateView(bindingContext);
            }
        }

        void UpdateView(JourneyMilestoneWrapper journeyMilestoneWrapper)
        {
            MilestoneLevel.Text = "Milestone {0}".SwapPlaceholders(journeyMilestoneWrapper.AbsoluteMilestoneNumber);
            MilestoneText.Text = journeyMilestoneWrapper.Name;
            MilestoneImage.Source = journeyMilestoneWrapper.Settings.imageSource;
            CompletedImage.IsVisible = journeyMilestoneWrapper.IsCompleted;

            Progress.Text = journeyMilestoneWrapper.IsCompleted ? "Completed" : "Progress {0}".SwapPlaceholders(journeyMilestoneWrapper.Progress);

            // Dynamic resource keys are used so the colors follow later changes to the named
            // resources.
            MilestoneText.SetDynamicResource(Label.TextColorProperty, journeyMilestoneWrapper.IsCompleted ? "PageSubTitleColor" : "DefaultTextColor");
            MilestoneLevel.SetDynamicResource(Label.BackgroundColorProperty, JourneyModel.Instance.CurrentMilestone?.Id == journeyMilestoneWrapper.Id ? "ReflectDarkColor" : "ReflectPrimaryVariant");

            // A milestone is unlocked when it is completed or is the current one; all others are
            // dimmed to 0.3 opacity, show the lock and hide their data.
            if (journeyMilestoneWrapper.IsCompleted || JourneyModel.Instance.CurrentMilestone?.Id == journeyMilestoneWrapper.Id)
            {
                MainContent.Opacity = 1;
                LockHolder.IsVisible = false;
                MilestoneDataHolder.IsVisible = true;
                MilestoneImage.HorizontalOptions = LayoutOptions.End;
            }
            else
            {
                MainContent.Opacity = 0.3;
                LockHolder.IsVisible = true;
                MilestoneDataHolder.IsVisible = false;
                MilestoneImage.HorizontalOptions = LayoutOptions.Center;
            }
        }

        /// <summary>
        /// UpdateView never resets these frame properties or ProgressHolder, so this look survives
        /// later refreshes.
        /// </summary>
        public void RemoveFrame()
        {
            MainFrame.HasShadow = false;
            MainFrame.BackgroundColor = Color.Transparent;
            MainFrame.CornerRadius = 0;
            MainFrame.BorderColor = Color.Transparent;
            MainFrame.Margin = new Thickness(0);
            ProgressHolder.IsVisible = false;
        }
    }
}
