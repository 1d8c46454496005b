/*
 * Shows the first-run tutorial step that presents a preset mood habit as its principle, habit name
 * and trigger, then walks the user through a chain of highlighted tooltips. Prepare fills the
 * shared FtueData with the preset principle and habit from the tutorial settings and copies them
 * into the labels. Show enables the Next button from that label text and starts the tooltip chain,
 * in which each highlight's callback starts the next one. BeforeHide writes the trimmed label text
 * back into the same FtueData objects.
 */
#pragma warning disable
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Tutorial;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Components.Popups;

namespace QuoteTest.Components.Ftue.Habits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateCustomHabitStep : BaseCarouselStep
    {

        public string ImageSource { get; set; }

        public CreateCustomHabitStep()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hands this step's Next button to the base carousel step.
        /// </summary>
        protected override View BtnNextView => BtnNext;

        public override void Show(object ftueData)
        {
            base.Show(ftueData);
            // Runs before the tooltips so the Next button's state already reflects the text
            // Prepare put in the labels; empty labels leave it disabled.
            UpdateButton();
            ShowIntroductionTooltip();
        }

        private async void ShowIntroductionTooltip()
        {
            try
            {
                // Blocks input on the whole step while the tooltip chain runs; only
                // ShowAddHabitTooltip, the last link, sets it back to true.
                IsEnabled = false;
                // MainHolder's screen frame is read only after this 200 ms pause, not at the
                // moment Show is called.
                await Task.Delay(200);
                var mainHolderFrame = ViewUtility.GetScreenFrame(MainHolder);

                // Builds a 1x1 rectangle at the holder's centre, so no real region is highlighted
                // and the tooltip hangs off a point. For a 360x640 frame this gives (180, 320, 1,
                // 1).
                var frame = new Rectangle(mainHolderFrame.Width / 2, mainHolderFrame.Height / 2, 1, 1);
                // The third argument is the callback run when this highlight finishes, which moves
                // the chain on to the principle tooltip.
                await TutorialOverlay.ShowHighlight(frame
                                                    , new TooltipData(frame
                                                                      , TooltipPosition.Bottom
                                                                      , $"LiveBy follows the latest scientific research to maximise your chances for success!\n\nEach habit has three building blocks..."
                                                                      , null
                                                                      , false
                                                                      , 16)
                                                    , ShowPrincipleTooltip);
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e);
            }
        }

        /// <summary>
        /// Second link in the chain: highlights the principle area and hands off to
        /// ShowHabitTooltip when done.
        /// </summary>
        private async void ShowPrincipleTooltip()
        {
            var rectangle = ViewUtility.GetScreenFrame(PrincipleHolder);
            // Inflate grows the rectangle by 15 on every side. A 100x40 frame at (20, 200) becomes
            // 130x70 at (5, 185), so the highlight leaves a margin around the holder.
            rectangle = rectangle.Inflate(15, 15);
            await TutorialOverlay.ShowHighlight(rectangle
                                                , new TooltipData(rectangle
                                                                  , TooltipPosition.Bottom
                                                                  , $"1. Before creating a habit you have to understand WHY are you doing it.\n\nKeeping a Journal and increasing self-awareness will help you **Understand yourself**")
                                                , ShowHabitTooltip);
        }

        /// <summary>
        /// Third link: highlights the habit name area the same way and continues to the trigger
        /// tooltip.
        /// </summary>
        private async void ShowHabitTooltip()
        {
            var rectangle = ViewUtility.GetScreenFrame(HabitHolder);
            rectangle = rectangle.Inflate(15, 15);
            await TutorialOverlay.ShowHighlight(rectangle
                                                , new TooltipData(rectangle
                                                                  , TooltipPosition.Bottom
                                                                  , $"2. The Habit itself. It is important to make the Habit as actionable and convenient as possible.\n\nThat's why LiveBy has built-in Journaling capabilities! We will start simple by keeping regular **Mood Entries**.")
                                                , ShowTriggerTooltip);
        }

        /// <summary>
        /// Fourth link: highlights the trigger area and continues to the final Next-button tooltip.
        /// </summary>
        private async void ShowTriggerTooltip()
        {
            var rectangle = ViewUtility.GetScreenFrame(TriggerHolder);
            rectangle = rectangle.Inflate(15, 15);
            await TutorialOverlay.ShowHighlight(rectangle
                                                , new TooltipData(rectangle
                                                                  , TooltipPosition.Bottom
                                                                  , $"3. Final ingredient of an effective habit is a good **trigger.**\n\nTriggers need to be actions that you are already performing in your life.\n\nLater you can even use other habits as triggers for new habits!")
                                                , ShowAddHabitTooltip);
        }

        /// <summary>
        /// Last link: shows a plain popup above the Next button with no highlight and no callback,
        /// which ends the chain.
        /// </summary>
        private void ShowAddHabitTooltip()
        {
            var rectangle = ViewUtility.GetScreenFrame(BtnNext);
            TooltipPopup.ShowTooltip(new TooltipData(rectangle
                                                    , TooltipPosition.Top
                                                    , "You are one step away from creating your first habit!")
                                    );

            // Gives control back to the user now that the walkthrough is over.
            IsEnabled = true;
        }

        /// <summary>
        /// Each call overwrites Principle and HabitMsg in the context with the tutorial presets,
        /// replacing whatever the context held before.
        /// </summary>
        public override void Prepare(object context, int stepIndex)
        {
            base.Prepare(context, stepIndex);
            // A context that is not FtueData leaves both the data and the labels untouched.
            var data = context as FtueData;
            if (data != null)
            {
                data.Principle = AppMechanics.Instance.tutorialSettings.moodPrinciple;
                data.HabitMsg = AppMechanics.Instance.tutorialSettings.moodHabit.ToMsg();

                PrincipleText.Text = data.Principle.title;
                HabitName.Text = data.HabitMsg.name;
                TriggerLabel.Text = data.HabitMsg.trigger;
            }
        }

        /// <summary>
        /// Copies what the labels show back into the FtueData fields Prepare set, so later steps
        /// see the trimmed values, for example "  Mood  " becomes "Mood".
        /// </summary>
        public override void BeforeHide(object context)
        {
            // A null label text or a null HabitMsg or Principle makes Trim or the assignment
            // throw; the catch logs this and the hide goes on.
            try
            {
                base.BeforeHide(context);
                var data = context as FtueData;
                if (data != null)
                {
                    data.HabitMsg.name = HabitName.Text.Trim();
                    data.Principle.title = PrincipleText.Text.Trim();
                }
            }
            catch (Exception e)
            {
                AnalyticsTracker.TrackError(e);
            }
        }

        void BtnNext_Clicked(System.Object sender, System.EventArgs e)
        {
            Next();
        }

        void UpdateButton()
        {
            // Both texts must hold at least one non-whitespace character; a null, empty or
            // all-space value disables Next.
            var shouldEnable = !string.IsNullOrWhiteSpace(HabitName.Text) && !string.IsNullOrWhiteSpace(PrincipleText.Text);
            BtnNext.IsEnabled = shouldEnable;
        }

        /// <summary>
        /// Lays the children out as if the width were ViewUtility.MadeForWidth, then scales the
        /// holders by the factor computed from the real width.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);

            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

            MainHolder.ScaleX = scale;
            ContentHolder.ScaleY = scale;
            BottomView.ScaleY = scale;
        }

        void OnPrincipleStackLayoutTapped(System.Object sender, System.EventArgs e)
        {
            // Ignores the tap while any TooltipPopup is already open, so repeated taps do not
            // stack popups.
            if (PopupManager.FindOpenedPopup<TooltipPopup>() != null)
                return;

            TooltipPopup.ShowTooltip(new TooltipData(PrincipleHolder
                                                    , TooltipPosition.Bottom
                                                    , "You will be able to change this later, let's finish the intro!"
                                                    ,fontSize: 14));
        }

        /// <summary>
        /// Unlike the principle handler, this one does not check for an open tooltip before showing
        /// its own.
        /// </summary>
        void OnHabitHolderTapped(System.Object sender, System.EventArgs e)
        {
            TooltipPopup.ShowTooltip(new TooltipData(HabitHolder
                                                    , TooltipPosition.Bottom
                                                    , "You will be able to change this later, let's finish the intro!"
                                                    ,fontSize: 14));
        }

        void OnTriggerGestureOnTapped(System.Object sender, System.EventArgs e)
        {
            TooltipPopup.ShowTooltip(new TooltipData(TriggerHolder
                                                    , TooltipPosition.Bottom
                                                    , "You will be able to change this later, let's finish the intro!"
                                                    ,fontSize: 14));
        }
    }
}
