/*
 * Shows one habit's entry for a single day (the bound HabitDayInfo) as a card, and lets the user
 * complete it by a long press or by tapping the add icon. Each change of binding context runs
 * Refresh and then UpdateView. UpdateView decides whether progress may be added, then restyles the
 * score text, gradient, label colours, icon and streak ring from that day's
 * HabitScoreForTimeFrame. Completing takes two steps: TryCompleteHabit sweeps MainFrameOverlay
 * across the card over 400 ms, and CancelTapAnimation records the completion only if that sweep
 * ran to its end. The flags automaticIncreaseInProgress, longPressStarted and
 * finishedResizeAnimation link these handlers and the tap command, so the tap that ends a long
 * press does not also open the preview popup.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ProgressRingControl.Forms.Plugin;
using QuoteTest.Components.Habits.Data;
using QuoteTest.Components.Popups.Habits;
using QuoteTest.Components.Popups.Habits.LevelUp;
using QuoteTest.Components.Popups.Moods;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.CustomEffects;
using QuoteTest.Components.Utilities.Image;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.CommunityToolkit.Effects;
using TouchEffect = Xamarin.CommunityToolkit.Effects.TouchEffect;
using Xamarin.Forms;

namespace QuoteTest.Components.Habits
{
    public partial class HabitView : ContentView, IRefreshableRenderer
    {
        private const string CheckHabitIcon = "\uf00c";

        private const string CurrentScorePlaceholder = "{0} of {1} times {2}";
        private const string DoneScorePlaceHolder = "{0} times done";

        /// <summary>
        /// When false, the add button is hidden on an incomplete day and shown but disabled on a
        /// completed one.
        /// </summary>
        public bool CanCompleteHabit;
        /// <summary>
        /// Gates whether a plain tap on the card opens HabitPreviewPopup.
        /// </summary>
        public bool CanOpenHabitPreviewPopup = true;
        /// <summary>
        /// Computed in UpdateView; TryCompleteHabit returns early while it is false.
        /// </summary>
        private bool enabledIncrementOfProgress;
        /// <summary>
        /// Built on the first TryCompleteHabit call and reused afterwards; its end width is
        /// MainView.Width as measured on that first call.
        /// </summary>
        private Animation resizeAnimation;
        /// <summary>
        /// Set only when the sweep reaches its end without being aborted; CancelTapAnimation
        /// records a completion only while it is true, then clears it.
        /// </summary>
        private bool finishedResizeAnimation;
        /// <summary>
        /// True after a long press starts a sweep, so the next tap command is discarded; OnCommand
        /// then clears it.
        /// </summary>
        private bool longPressStarted;
        /// <summary>
        /// Blocks a second completion while one is running; cleared when the sweep is aborted or
        /// when CancelTapAnimation ends.
        /// </summary>
        private bool automaticIncreaseInProgress;
        private Animation increaseButtonScale;
        /// <summary>
        /// Handle name shared by PulseAnimation and StopTapAnimation; the abort works only if both
        /// use the same name.
        /// </summary>
        private string ScaleTapToContinueAnimation = "ScaleTap";

        /// <summary>
        /// Resource keys used by UpdateSkinByScore for the empty, partial and completed skins.
        /// </summary>
        private static string EmptyScoreBgColorKey = "NoScoreBgColorKey";
        private static string MidScoreBgColorKey = "MidScoreBgColorKey";
        private static string CompletedHabitBgColor = "ReflectPrimaryVariant";
        
        
        public HabitView()
        {
            InitializeComponent();
            // Taps on the card go to OnCommand, and taps on the add icon go to OnAddIconHolder.
            TouchEffect.SetCommand(ClickableHabitView, new TapCommand(OnCommand));
            TouchEffect.SetCommand(AddIconHolder, new TapCommand(OnAddIconHolder));
        }

        public Color MainViewBgColor
        {
            get => MainView.BackgroundColor;
            set => MainView.BackgroundColor = value;
        }

        public bool SeparatorVisible
        {
            set => Separator.IsVisible = value;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Runs after the base call so the card follows the new HabitDayInfo; any other context
            // type leaves the card as it was.
            Refresh();
        }

        public void Refresh()
        {
            // Also called through IRefreshableRenderer; does nothing when the context is null or
            // not a HabitDayInfo.
            if (BindingContext is HabitDayInfo habitDayInfo)
                UpdateView(habitDayInfo);
        }

        public HabitWrapper GetMyHabit
        {
            get  
            {
                if (BindingContext is HabitDayInfo habitDayInfo)
                    return habitDayInfo.Habit;
                // Callers get null when no HabitDayInfo is bound.
                return null;
            }
        }

        private void UpdateView(HabitDayInfo habitDayInfo)
        {
            HabitWrapper habit = habitDayInfo.Habit;

            HabitName.Text = habit.NameWithTrigger;
            DateTime today = TimeUtil.GetTodayMidnight(); 
            HabitScoreForTimeFrame score = habitDayInfo.Habit.GetScoreForDay(habitDayInfo.Date);
            bool isToday = today.Equals(habitDayInfo.Date);
            // Parsed as isToday || (past && not completed): today always allows progress, a past
            // day only while it is incomplete, and a future day never. For example, a completed
            // day from yesterday gives false.
            enabledIncrementOfProgress = isToday || habitDayInfo.Date < today && !score.IsCompletedForTheDay();

            UpdateScoreLabel(habitDayInfo, score, isToday);
            UpdateSkinByScore(score);
            UpdateLabelColors(score);
            UpdateIcon(habit, score, today, habitDayInfo.Date);
            UpdateStreakLabel(score);
        }

        /// <summary>
        /// Completed day: the add button is shown, and on today with CanCompleteHabit the check
        /// icon is hidden behind the increase label; otherwise the check icon is shown. Incomplete
        /// day: the icon is hidden, and the button and label appear only for today or past dates
        /// when CanCompleteHabit is true.
        /// </summary>
        private void UpdateIcon(HabitWrapper habit, HabitScoreForTimeFrame score, DateTime today, DateTime selectedDate)
        {
            if (score.IsCompletedForTheDay())
            {
                AddIconHolder.IsEnabled = CanCompleteHabit;
                AddIconHolder.IsVisible = true;
                
                HabitIcon.Opacity =  CanCompleteHabit && score.Date == today ? 0 : 1;
                IncreaseHabitLabel.IsVisible = CanCompleteHabit && score.Date == today;
                
                BtnIncrease.Source = "habit_increase_button_completed.png";
                IncreaseHabitLabel.SetDynamicResource(Label.TextColorProperty, "ReflectPrimaryVariant");
                HabitIcon.SetDynamicResource(IconFontImage.IconColorProperty, "ReflectPrimaryVariant");
            }
            else
            {
                HabitIcon.Opacity = 0;
                AddIconHolder.IsVisible = CanCompleteHabit && score.Date <= today;
                IncreaseHabitLabel.IsVisible = CanCompleteHabit && score.Date <= today;
                BtnIncrease.Source = "habit_increase_button.png";
                IncreaseHabitLabel.SetDynamicResource(Label.TextColorProperty, "DefaultBackgroundColor");
                HabitIcon.SetDynamicResource(IconFontImage.IconColorProperty, "DefaultBackgroundColor");
            }
        }

        private void UpdateStreakLabel(HabitScoreForTimeFrame habit)
        {
            HabitSettings.HabitLevel level = habit.GetHabitLevel();

            // Target streak for the ring is the level's minimum streak plus level.diff; if that
            // minimum is 10 and diff is 5, the label reads "of 15".
            int reachedStreakForMyLevel =
                AppMechanics.Instance.habitSettings.GetMinStreakForMyLevel(level.level) + level.diff;

            StreakValue.Text = habit.Streak.ToString();

            StreakLabel.Text = "of " + reachedStreakForMyLevel;

            LevelText.Text = level.level.ToString();

            // The cast avoids integer division, and the 0.9 factor means a streak equal to the
            // target fills 90% of the ring; a streak of 6 against 15 gives 0.4 × 0.9 = 0.36.
            ProgressBar.AnimatedProgress = (double) habit.Streak / reachedStreakForMyLevel * 0.9d;
            ProgressBar.AnimationLength = 1200;
            ProgressBar.StartProgressToAnimation();
        }


        private void UpdateLabelColors(HabitScoreForTimeFrame habitScore)
        {
            // Completed days keep white text; otherwise a zero score uses the default colour and a
            // partial score the mid colour.
            string textColor = "AlwaysWhite";
            
            if( !habitScore.IsCompletedForTheDay())
            {
                if (habitScore.Score == 0)
                {
                    textColor = "DefaultTextColor";
                }
                else
                {
                    textColor = "MidScoreLabelColor";
                }
            }

            // Dynamic resources, so a theme change recolours these labels without another Refresh.
            HabitName.SetDynamicResource(Label.TextColorProperty, textColor);
            ScoreLabel.SetDynamicResource(Label.TextColorProperty, textColor);
            StreakLabel.SetDynamicResource(Label.TextColorProperty, textColor);
            StreakValue.SetDynamicResource(Label.TextColorProperty, textColor);
        }
        
        private void UpdateScoreLabel(HabitDayInfo habitDayInfo, HabitScoreForTimeFrame habitScore, bool isToday)
        {
            // Today shows progress against the maximum, e.g. score 2, max 3 and unit 2 give "2 of
            // 3 times this week"; other dates show only the count done.
            if (isToday)
                ScoreLabel.Text = CurrentScorePlaceholder.SwapPlaceholders(habitScore.Score, habitScore.MaxScore,
                    GetScoreLabelFrequencyUnit(habitDayInfo.Habit.FrequencyUnit));
            else 
                ScoreLabel.Text = DoneScorePlaceHolder.SwapPlaceholders(habitScore.Score);
        }
        
        private string GetScoreLabelFrequencyUnit(int frequencyUnit)
        {
            // Unit values other than 1–3 yield an empty string, so the label ends after "times".
            return frequencyUnit switch
            {
                1 => "today",
                2 => "this week",
                3 => "this month",
                _ => string.Empty
            };
        }

        /// <summary>
        /// Branches are tested in order, so a zero score always gets the empty skin, and
        /// over-achievement is tested before plain completion. The over-achieved skin differs from
        /// the completed one only in the gradient's end colour.
        /// </summary>
        private void UpdateSkinByScore(HabitScoreForTimeFrame habitScore)
        {
            double score = habitScore.Score;
            if (score == 0)
            {
                StartColor.SetDynamicResource(GradientStop.ColorProperty, EmptyScoreBgColorKey);
                EndColor.SetDynamicResource(GradientStop.ColorProperty, EmptyScoreBgColorKey);
                LevelBorderColor.SetDynamicResource(BackgroundColorProperty, EmptyScoreBgColorKey);
                this.ProgressBar.SetDynamicResource(ProgressRing.RingBaseColorProperty, "GrayBackgroundColor");
                this.ProgressBar.SetDynamicResource(ProgressRing.RingProgressColorProperty, "LevelProgressBar");
                this.LevelFrame.SetDynamicResource(BackgroundColorProperty, "LevelProgressBar");
            }
            else if (habitScore.IsOverAchievedForToday())
            {
                StartColor.SetDynamicResource(GradientStop.ColorProperty, CompletedHabitBgColor);
                EndColor.SetDynamicResource(GradientStop.ColorProperty, "ReflectPrimaryColor");
                LevelBorderColor.SetDynamicResource(BackgroundColorProperty, CompletedHabitBgColor);
                this.ProgressBar.SetDynamicResource(ProgressRing.RingBaseColorProperty, "ReflectPrimaryColorSemiTransparent");
                this.ProgressBar.SetDynamicResource(ProgressRing.RingProgressColorProperty, "ReflectPrimaryColor");
                this.LevelFrame.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryColor");
            }
            else if (habitScore.IsCompletedForTheDay())
            {
                StartColor.SetDynamicResource(GradientStop.ColorProperty, CompletedHabitBgColor);
                EndColor.SetDynamicResource(GradientStop.ColorProperty, CompletedHabitBgColor);
                LevelBorderColor.SetDynamicResource(BackgroundColorProperty, CompletedHabitBgColor);
                this.ProgressBar.SetDynamicResource(ProgressRing.RingBaseColorProperty, "ReflectPrimaryColorSemiTransparent");
                this.ProgressBar.SetDynamicResource(ProgressRing.RingProgressColorProperty, "ReflectPrimaryColor");
                this.LevelFrame.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryColor");
            }
            else
            {
                StartColor.SetDynamicResource(GradientStop.ColorProperty, MidScoreBgColorKey);
                EndColor.SetDynamicResource(GradientStop.ColorProperty, MidScoreBgColorKey);
                LevelBorderColor.SetDynamicResource(BackgroundColorProperty, MidScoreBgColorKey);
                this.ProgressBar.SetDynamicResource(ProgressRing.RingBaseColorProperty, "MidScoreBaseColor");
                this.ProgressBar.SetDynamicResource (ProgressRing.RingProgressColorProperty, "ReflectPrimaryColor");
                this.LevelFrame.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryColor");
            }

            // The overlay is the bar swept by TryCompleteHabit; its colour depends only on whether
            // the day is completed.
            if (habitScore.IsCompletedForTheDay())
            {
                MainFrameOverlay.SetDynamicResource(BackgroundColorProperty, "ReflectSecondaryColor");
            }
            else
            {
                MainFrameOverlay.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryColor");
            }
        }

        private void LongPressedEffect_OnLongPressStart(object sender, EventArgs e)
        {
            // Ignored while a completion is already running; passing false makes the commit wait
            // for the release.
            if (automaticIncreaseInProgress) 
                return;

            TryCompleteHabit(false);
        }

        private void LongPressedEffect_OnLongPressEnd(object sender, EventArgs e)
        {
            // Runs on a real release and also from the scheduled call on the automatic path;
            // CancelTapAnimation decides whether anything is recorded.
            AnalyticsTracker.SendEvent("HabitViewLongPressEnded");
            CancelTapAnimation();
        }

        /// <summary>
        /// Flashes the check icon (250 ms in, 100 ms hold, 250 ms out), then fades the increase
        /// label back in over 250 ms, about 850 ms in all. The final Refresh restores the icon and
        /// label state chosen by UpdateIcon.
        /// </summary>
        private async Task AnimateIncreaseLabel()
        {
            IncreaseHabitLabel.Opacity = 0;
            HabitIcon.IsVisible = true;
            HabitIcon.Opacity = 0;
            await HabitIcon.FadeTo(1, 250);
            await Task.Delay(100);
            await HabitIcon.FadeTo(0, 250);
            HabitIcon.Opacity = 0;
            await IncreaseHabitLabel.FadeTo(1, 250);
            Refresh();
        }

        private async void CancelTapAnimation()
        {
            // Collapsing the overlay and aborting "IncreaseSize" first means a release before 400
            // ms stops the sweep with finishedResizeAnimation still false, so nothing is recorded.
            MainFrameOverlay.WidthRequest = 0;
            this.AbortAnimation("IncreaseSize");
            this.CancelAnimations();

            // Direct cast: the binding context must be a HabitDayInfo here.
            var dayInfo = (HabitDayInfo) BindingContext;
            if (finishedResizeAnimation)
            {
                finishedResizeAnimation = false;
                // Captured before any update so a streak or level change afterwards can choose
                // which popup to show.
                int oldStreak = dayInfo.Habit.CurrentStreak;
                int oldLevel = dayInfo.Habit.Level;
                
                AnimationUtils.ButtonClickAnimation(MainView);

                // Mood and principle habits hand recording to their own popup or ReflectUtil
                // instead of UpdateHabitScore. Once the CompleteHabit tutorial step is done, the
                // mood popup is limited to NegativeMoodOnly.
                if (dayInfo.Habit.IsMoodHabit)
                {
                    await AnimateIncreaseLabel();
                    await MoodCheckInPopup.Show(dayInfo.Habit, dayInfo.Date,
                        TutorialModel.Instance.IsCompleted(TutorialStepType.CompleteHabit)
                            ? MoodCheckInType.NegativeMoodOnly
                            : MoodCheckInType.Full);
                }
                else if (dayInfo.Habit.IsReflectPrinciple)
                {
                    await AnimateIncreaseLabel();
                    await ReflectUtil.TryReflectHabitExecution(dayInfo.Habit, dayInfo.Date);
                }
                else
                {
                    // The score is updated and the card refreshed before the flash, so the new
                    // score is visible while the icon animates.
                    HabitModel.Instance.UpdateHabitScore(dayInfo.Habit, dayInfo.Date, false);
                    Refresh();

                    await AnimateIncreaseLabel();

                    // A level-up popup takes priority; the streak popup is considered only when
                    // the level is unchanged but the streak moved.
                    if (oldLevel != dayInfo.Habit.Level)
                    {
                        await HabitLevelUpPopup.Show(dayInfo.Habit);
                    }
                    else if (dayInfo.Habit.CurrentStreak != oldStreak)
                    {
                        // ShowIfNeeded's task is awaited only when one is returned.
                        Task t = CompletedHabitStreakPopup.ShowIfNeeded(dayInfo.Habit);
                        if (t != null)
                            await t;
                    }
                }
            }

            // Cleared on every path, including when no completion was recorded, so the next press
            // can start a new sweep.
            automaticIncreaseInProgress = false;
            finishedResizeAnimation = false;
        }

        private void TryCompleteHabit(bool shouldFinishAutomatically)
        {
            // Stops the add-icon pulse before any guard, so a refused attempt still ends the
            // pulse; the event is logged before the guards too.
            StopTapAnimation();
            AnalyticsTracker.SendEvent("HabitViewLongPressStarted",
                "enabledIncrementOfProgress", enabledIncrementOfProgress.ToString());
            if (!enabledIncrementOfProgress) 
                return;

            if (automaticIncreaseInProgress)
                return;

            // Completing any day other than today requires premium; otherwise the payment popup is
            // shown and no sweep starts. Future days were already refused by
            // enabledIncrementOfProgress.
            if (BindingContext is HabitDayInfo dInfo &&
                dInfo.Date != TimeUtil.GetTodayMidnight() &&
                !UserModel.Instance.FeatureStatus.premium)
            {
                PaymentConversionPopup.ShowWithTrialPriority(Scripts.Payments.GoPremiumReason.CompleteSkippedHabit);
                return;
            }

            automaticIncreaseInProgress = true;
            // Only the long-press path sets this; the add-icon path leaves it false, so its tap is
            // not discarded.
            longPressStarted = !shouldFinishAutomatically;
            finishedResizeAnimation = false;
            resizeAnimation ??= new Animation(d => { MainFrameOverlay.WidthRequest = d; }, 0,
                MainView.Width, Easing.SinIn);
            // Aborts any earlier sweep so the named animation restarts from zero width.
            this.AbortAnimation("IncreaseSize");

            // Sweeps the overlay from 0 to the card width in 400 ms with 16 ms frames and SinIn
            // easing.
            resizeAnimation.Commit(this, "IncreaseSize", 16, 400, finished: (value, status) =>
            {
                // status false means the sweep ran to its end; true means it was aborted.
                if (!status)
                {
                    finishedResizeAnimation = true;

                    HapticFeedbackUtil.LongPress();

                    // The automatic path simulates a release 100 ms later on the main thread; the
                    // long-press path waits for the user's actual release.
                    if (shouldFinishAutomatically)
                    {
                        TaskUtil.InvokeOnMainThread(() => { LongPressedEffect_OnLongPressEnd(this, EventArgs.Empty); },
                            100);
                    }
                }
                else
                {
                    // An aborted sweep frees the guard, so a new attempt can begin.
                    automaticIncreaseInProgress = false;
                }
            });
        }
        
        /// <summary>
        /// A tap on the add icon runs the same sweep and commit as a long press, without needing a
        /// hold.
        /// </summary>
        public void OnAddIconHolder()
        {
            if (automaticIncreaseInProgress) 
                return;
            
            TryCompleteHabit(true);
        }

        public void PulseAnimation()
        {
            // Repeats with a 1200 ms period until StopTapAnimation aborts it when a completion
            // starts.
            AnimationUtils.PulseAnimation(AddIconHolder, ScaleTapToContinueAnimation, 1200);
        }

        private void StopTapAnimation()
        {
            AddIconHolder.AbortAnimation(ScaleTapToContinueAnimation);
            AddIconHolder.Scale = 1;
        }

        public void PulseName()
        {
            AnimationUtils.PulseAnimation(HabitName, "PulseNameAnimation", 1200);
        }

        public void StopPulseName()
        {
            HabitName.AbortAnimation("PulseNameAnimation");
            // Scale is reset because aborting can leave the name mid-pulse.
            HabitName.Scale = 1;
        }

        private async void OnCommand()
        {
            // A tap is dropped while a long press is active, while the sweep runs, or after a
            // finished sweep that is still waiting to be committed. Clearing longPressStarted
            // means only one tap is discarded.
            if (longPressStarted || this.AnimationIsRunning("IncreaseSize") || finishedResizeAnimation)
            {
                AnalyticsTracker.SendEvent("HabitViewTapCommandDiscarded", new Dictionary<string, object>
                {
                    {"longPressStarted", longPressStarted.ToString()},
                    {"animationIsRunning", this.AnimationIsRunning("IncreaseSize").ToString()},
                    {"finishedResizeAnimation", finishedResizeAnimation.ToString()},
                });
                longPressStarted = false;
                return;
            }

            longPressStarted = false;

            AnalyticsTracker.SendEvent("HabitViewTapCommand");

            if (BindingContext is HabitDayInfo habitDayInfo)
            {
                if (CanOpenHabitPreviewPopup)
                {
                    // Opens the preview only for a bound HabitDayInfo and only when
                    // CanOpenHabitPreviewPopup allows it.
                    await HabitPreviewPopup.Show(habitDayInfo.Habit, Popups.Principles.PreviewPopup.NoteStatus.Default, null);
                }
            }
        }

        public void PulseTimesLabel()
        {
            // Uses the "ScoreLabelPulse" handle with a 2400 ms period; StopPulseTimesLabel aborts
            // it by the same name.
            AnimationUtils.PulseAnimation(ScoreLabel, "ScoreLabelPulse", 2400);
        }

        public void StopPulseTimesLabel()
        {
            ScoreLabel.AbortAnimation("ScoreLabelPulse");
        }
    }
}
