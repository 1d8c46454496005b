/*
 * Runs a modal mood check-in as a carousel of steps, then saves the answers as a new mood entry or
 * as changes to an existing one. The constructor builds a MoodEntryMsg, binds it to the carousel
 * and removes steps according to the check-in type. In edit mode the content stays hidden until
 * the first layout pass, which jumps to a step chosen from the entry's fields and fades it in.
 * Next, previous and close taps keep the indicators, back arrow and close icon in step with the
 * carousel index, and finishing hands the message to MoodsModel.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Messages.Moods;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Moods
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoodCheckInPopup : RPopup
    {
        /// <summary>
        /// The order matters here: UpdateViewForNewEntry removes steps from FakeHolder before
        /// Indicators.Initialize counts its children, so there is one indicator for each step that
        /// is left.
        /// </summary>
        public MoodCheckInPopup(HabitWrapper habitWrapper, DateTime date, MoodCheckInType moodCheckInType, MoodEntryWrapper editMood = null)
        {
            InitializeComponent();
            moodEntryMsg = new MoodEntryMsg();
            
            // Only a date other than today's midnight sets entryTimestamp; for today the timestamp
            // is not set here.
            if (date != TimeUtil.GetTodayMidnight())
            {
                moodEntryMsg.entryTimestamp = TimeUtil.ToUnixTimestamp(date);
            }
            
            this.date = date;
            editMoodEntry = editMood;

            if (editMoodEntry != null)
            {
                // In edit mode the message built above is replaced, timestamp included, by the one
                // from the edited entry. Opacity 0 keeps the content hidden until
                // UpdateScreenForEdit fades it in.
                moodEntryMsg = editMoodEntry.ToMsg();
                MainHolder.Opacity = 0;
            }
            
            // The binding is made only after moodEntryMsg has its final value, so the steps bind
            // to the message that is saved later.
            CarouselStepsHolder.BindingContext = moodEntryMsg;

            this.moodCheckInType = moodCheckInType;
            this.habitWrapper = habitWrapper;
            
            UpdateViewForNewEntry();
            
            PrevStepIcon.IsVisible = false;
            CarouselStepsHolder.Initialize();
            Indicators.Initialize(FakeHolder.Children.Count);
        }

        /// <summary>
        /// Chooses the step to open when editing from which fields the entry already has. A comment
        /// opens step 3. Without one, missing feelings open step 1, feelings without activities
        /// open step 2, and both present open step 3. For example, an entry with feelings and
        /// activities but no comment opens at step 3.
        /// </summary>
        private void UpdateScreenForEdit()
        {
            int startIndex = 0;

            if (!string.IsNullOrEmpty(moodEntryMsg.openEndComment))
            {
                startIndex = 3;
            }
            else if (moodEntryMsg.feelingsValues.IsNullOrEmpty())
            {
                startIndex = 1;
            }
            else if (moodEntryMsg.activityValues.IsNullOrEmpty())
            {
                startIndex = 2;
            }
            else if (string.IsNullOrEmpty(moodEntryMsg.openEndComment))
            {
                startIndex = 3;
            }
            else
            {
                startIndex = 1;
            }
            
            CarouselStepsHolder.MoveToNextStep(startIndex, false);
            UpdateIndicators();
            UpdatePrevStepButton();
            MainHolder.FadeTo(1, 250);
        }

        /// <summary>
        /// Ftue drops the final writing step, and Light drops the feelings, activity and writing
        /// steps. RegularForced keeps every step but hides the close icon, and any other type
        /// changes nothing.
        /// </summary>
        private void UpdateViewForNewEntry()
        {
            switch (moodCheckInType)
            {
                case MoodCheckInType.Ftue:

                    CloseIcon.IsVisible = false;
                    FakeHolder.Children.Remove(WriteLastStep);
                    break;
                case MoodCheckInType.Light:

                    CloseIcon.IsVisible = false;
                    FakeHolder.Children.Remove(FeelingsStep);
                    FakeHolder.Children.Remove(ActivityStep);
                    FakeHolder.Children.Remove(WriteLastStep);
                    
                    break;
                case MoodCheckInType.RegularForced:
                    CloseIcon.IsVisible = false;
                    break;
            }
        }

        public static Task Show(HabitWrapper habitWrapper, DateTime dateTime, MoodCheckInType moodCheckInType)
        {
            // The popup is pushed only after the constructor has finished.
            return PopupManager.PushModalAsync(new MoodCheckInPopup(habitWrapper, dateTime, moodCheckInType), true);
        }

        public static Task ShowForEdit(MoodEntryWrapper moodEntryWrapper)
        {
            // Editing passes no habit and the Regular type, so no steps are removed and the close
            // icon stays visible. The entry's creation time is used as the date.
            return PopupManager.PushModalAsync(new MoodCheckInPopup(null, moodEntryWrapper.CreatedTimestamp, MoodCheckInType.Regular, moodEntryWrapper), true);
        }
        
        readonly HabitWrapper habitWrapper;
        DateTime date;
        MoodEntryMsg moodEntryMsg;
        MoodCheckInType moodCheckInType;
        MoodEntryWrapper editMoodEntry;

        void UpdatePrevStepButton()
        {
            // The back arrow is shown only when editing, and only once there is an earlier step to
            // go back to.
            PrevStepIcon.IsVisible = CarouselStepsHolder.CurrentIndex > 0 && editMoodEntry != null;
        }
        
        void BtnNext_OnClicked(object sender, EventArgs e)
        {
            CarouselStepsHolder.OnNextClicked(sender, e);
            // After a step, the close icon shows when the flow has more than one step in total or
            // when editing.
            CloseIcon.IsVisible = FakeHolder.Children.Count > 1 || editMoodEntry != null;

            if (editMoodEntry == null)
            {
                if (moodCheckInType == MoodCheckInType.Light || moodCheckInType == MoodCheckInType.RegularForced)
                {
                    CloseIcon.Glyph = "\uF12C";
                }
            }
            
            UpdatePrevStepButton();
        }
        
        bool initialized = false;
        
        /// <summary>
        /// Lays the page out at the fixed width ViewUtility.MadeForWidth and scales MainHolder to
        /// the real width. The height is divided by the scale so the result fills the space once
        /// scaled; for example, scale 0.5 and height 600 lay out 1200, which scales back to 600. On
        /// iOS the safe-area insets are subtracted first.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);
            
            if (Device.RuntimePlatform == Device.iOS)
            {
                var safeAreaInsets = On<iOS>().SafeAreaInsets();
                y += safeAreaInsets.Top;
                height -= safeAreaInsets.Bottom + safeAreaInsets.Top;
            }
            
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
            MainHolder.Scale = scale;

            // The edit jump runs on the first layout pass rather than in the constructor, and the
            // flag stops later layout passes from jumping again.
            if (!initialized)
            {
                initialized = true;
                if (editMoodEntry != null)
                {
                    UpdateScreenForEdit();
                }
            }
        }

        void CarouselStepsHolder_OnOnFinished(object sender, EventArgs e)
        {
            // Disabling the popup blocks further taps while it saves and closes.
            IsEnabled = false;

            if (editMoodEntry == null)
            {
                UpdateHabitAndClose();
            }
            else
            {
                UpdateOldEntry();
            }
        }

        void UpdateOldEntry()
        {
            if (editMoodEntry != null)
            {
                MoodsModel.Instance.UpdateMoodEntry(editMoodEntry, moodEntryMsg);
            }

            Close(true);
        }

        /// <summary>
        /// Runs as async void, so callers do not wait for it. With a habit, the popup closes first.
        /// After a one-second delay the completion popup may show, and the CompleteHabit tutorial
        /// step is marked done if it isn't already.
        /// </summary>
        async void UpdateHabitAndClose()
        {
            MoodsModel.Instance.CreateMoodEntry(moodEntryMsg);
            
            if (habitWrapper != null)
            {
                HabitModel.Instance.UpdateHabitScore(habitWrapper, date);
                Close(true);

                await Task.Delay(1000);

                await MoodCompletionPopup.ShowIfNeeded();

                if (!TutorialModel.Instance.IsCompleted(TutorialStepType.CompleteHabit))
                {
                    TutorialModel.Instance.CompleteTutorialStep(TutorialStepType.CompleteHabit);
                }
            }
            else
            {
                Close(true);
            }
        }

        void CloseIcon_OnOnTapped(object sender, EventArgs e)
        {
            // Every close tap is recorded as a skipped check-in, including the cases below where
            // the entry is still saved.
            MoodsModel.Instance.SkippedCheckIn();
            var isLightOrForced = moodCheckInType == MoodCheckInType.Light ||
                                  moodCheckInType == MoodCheckInType.RegularForced;
            
            // A new Light or RegularForced check-in that has moved past the first step is saved as
            // it stands. Every other close tap just closes the popup.
            if (CarouselStepsHolder.CurrentIndex != 0 && editMoodEntry == null && isLightOrForced)
            {
                UpdateHabitAndClose();
            }
            else
            {
                Close(true);
            }
        }

        void CarouselStepsHolder_OnOnNextStarted(object sender, EventArgs e)
        {
            UpdateIndicators();
        }

        void UpdateIndicators()
        {
            Indicators.SetCurrent(CarouselStepsHolder.CurrentIndex);
        }

        public override bool CloseOnBackButtonPressed()
        {
            // The back button closes the popup only while the close icon is visible, so flows that
            // hide the icon can't be left this way.
            return CloseIcon.IsVisible;
        }

        void PrevStepIcon_OnOnTapped(object sender, EventArgs e)
        {
            CarouselStepsHolder.ShowPreviousStep();
            UpdateIndicators();
            UpdatePrevStepButton();
        }
    }
}
