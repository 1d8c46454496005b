/*
 * A first-time-flow carousel step lists habit choices from the tutorial settings and advances as
 * soon as one is tapped. Prepare fills the JourneyHolder grid with one renderer per choice. The
 * tap handler stores the choice and calls Next. BeforeHide copies that choice into the shared
 * FtueData context, and AfterHide releases the background image, its cache entry and memory.
 */
using FFImageLoading;
using FFImageLoading.Cache;
using QuoteTest.Components.Ftue.Habits.Renderers;
using QuoteTest.Components.Utilities.Labels;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Utilities;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChosePreferredHabitStep : BaseCarouselStep
    {
        public string BackgroundImageSource { get; set;} = "habit_bg_3.png";

        /// <summary>
        /// Set only by OnJourneyChoiceTapped and read in BeforeHide to fill the FtueData context.
        /// </summary>
        private JourneyChoiceData selected;

        public ChosePreferredHabitStep()
        {
            this.InitializeComponent();
        }

        public override void Prepare(object context, int stepIndex)
        {
            base.Prepare(context, stepIndex);

            UpdateJourneyHolder();

            this.DescriptionLabel.FormattedText = LabelUtils.GetFormattedString("Choose a habit that you can do anytime. Small and easy steps lead to **big** changes over time.", this.DescriptionLabel);
        }

        public override void PreloadImages(int stepIndex)
        {
            base.PreloadImages(stepIndex);

            // AfterHide clears this source, so each showing reloads it here.
            backgroundImage.Source = BackgroundImageSource;
        }

        public override void BeforeHide(object context)
        {
            base.BeforeHide(context);

            FtueData passedData = context as FtueData;

            if (passedData != null)
            {
                passedData.JourneyChoiceData = this.selected;
                passedData.HabitMsg = this.selected.Habit.ToMsg();
                passedData.Principle = this.selected.Principle;
            }
        }

        public override void AfterHide(object context)
        {
            base.AfterHide(context);

            backgroundImage.Source = null;

            this.backgroundImage.IsVisible = false;

            // Drops the image from every FFImageLoading cache level; the returned task is not
            // awaited.
            ImageService.Instance.InvalidateCacheEntryAsync(BackgroundImageSource, CacheType.All);

            GarbageCollectorsUtil.CleanAllOnMainThread();
        }

        /// <summary>
        /// No next button view is given; the step advances through OnJourneyChoiceTapped.
        /// </summary>
        protected override View BtnNextView => null;

        private void UpdateJourneyHolder()
        {
            var choices = AppMechanics.Instance.tutorialSettings.FtueHabits;

            for (int i = 0; i < choices.Count; i++)
            {
                var choice = choices[i];

                // Children are reused across Prepare calls and only missing ones are built: with 3
                // existing children and 4 choices, only a fourth renderer is created.
                if (i >= JourneyHolder.Children.Count)
                {
                    var view = new SelectJourneyRenderer();
                    view.OnTapped += OnJourneyChoiceTapped;

                    // Each new renderer gets its own auto-height row, so choices stack vertically
                    // in list order.
                    JourneyHolder.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                    Grid.SetRow(view, i);

                    view.BindingContext = choice;

                    JourneyHolder.Children.Add(view);
                }
                else
                {
                    var child = JourneyHolder.Children[i];
                    child.BindingContext = choice;
                    child.IsVisible = true;
                }
            }

            // Leftover children are hidden, not removed: with 5 children and 3 choices, indices 3
            // and 4 become invisible.
            for (int i = choices.Count; i < JourneyHolder.Children.Count; i++)
            {
                JourneyHolder.Children[i].IsVisible = false;
            }
        }

        private void OnJourneyChoiceTapped(object sender, JourneyChoiceData journeyChoiceData)
        {
            this.selected = journeyChoiceData;

            // The selection is stored before Next so BeforeHide can pass it on.
            Next();
        }
    }
}
