/*
 * Shows the home screen list of principles for the day picked on the timeline, and keeps that list
 * current by listening to events from singleton models. The constructor builds the list, locks the
 * header until a tutorial step is done, and then subscribes. Added or deleted principles and
 * habits, day changes and visual-setting changes rebuild the list through UpdatePrincipleList,
 * while edits only ask PrinciplesController to refresh. The first layout pass also opens a mood
 * check-in popup once, when a mood habit needs checking.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using QuoteTest.Components.Habits.Data;
using QuoteTest.Components.HomePage;
using QuoteTest.Components.Popups.Habits;
using QuoteTest.Components.Popups.Moods;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.NotificationBadges;
using Sharpnado.Presentation.Forms.CustomViews;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.ReflectPrinciplesApp.NavigationPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeView : ContentView, IAnimatableReveal
    {
        /// <summary>
        /// Set on the first LayoutChildren call so the mood check-in is triggered once per view
        /// instance, not on every re-layout.
        /// </summary>
        private bool initialized;

        public bool Animate => true;

        #region Life cycle

        public HomeView()
        {
            InitializeComponent();

            // The list is built before subscribing; with no date selected on the timeline it falls
            // back to today.
            UpdatePrincipleList();
            InitTutorials();
            SubscribeToModels();
        }

        /// <summary>
        /// Every handler attached here must be detached with the same method in
        /// UnsubscribeFromModels. Both UserUpdated and FeatureStatsUpdated go to OnUserUpdated.
        /// </summary>
        private void SubscribeToModels()
        {
            NotificationBadges.GetBadge(NotificationBadgeType.AvialableReflects).OnUpdated += OnReflectedUpdated;
            NotificationBadges.GetBadge(NotificationBadgeType.DailyInspirationNew).OnUpdated += OnDailyInspirationUpdated;
            NotificationBadges.GetBadge(NotificationBadgeType.HallOfFameUnlocked).OnUpdated += OnHallOfFameBadgeUpdated;

            //usermodel listeners
            UserModel.Instance.UserUpdated += OnUserUpdated;
            UserModel.Instance.FeatureStatsUpdated += OnUserUpdated;

            HabitVisualSettings.Instance.SettingsUpdated += OnHabitVisualSettingsUpdated;
            // Principle listeners
            PrinciplesModel.Instance.OnDeletedList += OnPrincipleListDeleted;
            PrinciplesModel.Instance.OnPrincipleDeleted += OnPrincipleDeleted;
            PrinciplesModel.Instance.PrincipleEdited += OnPrincipleEdited;
            PrinciplesModel.Instance.PrincipleAdded += OnPrincipleAdded;

            //Habit Listeners
            HabitModel.Instance.OnHabitCreated += OnHabitAdded;
            HabitModel.Instance.OnHabitDeleted += OnHabitDeleted;
            HabitModel.Instance.OnHabitUpdated += OnHabitUpdated;
        }

        ~HomeView()
        {
            UnsubscribeFromModels();
        }

        /// <summary>
        /// Mirrors SubscribeToModels one for one; removing a handler that is not attached does
        /// nothing, so calling this twice does no harm.
        /// </summary>
        public void UnsubscribeFromModels()
        {
            NotificationBadges.GetBadge(NotificationBadgeType.AvialableReflects).OnUpdated -= OnReflectedUpdated;
            NotificationBadges.GetBadge(NotificationBadgeType.DailyInspirationNew).OnUpdated -= OnDailyInspirationUpdated;
            NotificationBadges.GetBadge(NotificationBadgeType.HallOfFameUnlocked).OnUpdated -= OnHallOfFameBadgeUpdated;

            //Listeners
            UserModel.Instance.UserUpdated -= OnUserUpdated;
            UserModel.Instance.FeatureStatsUpdated -= OnUserUpdated;

            PrinciplesModel.Instance.OnDeletedList -= OnPrincipleListDeleted;
            PrinciplesModel.Instance.OnPrincipleDeleted -= OnPrincipleDeleted;
            PrinciplesModel.Instance.PrincipleEdited -= OnPrincipleEdited;
            PrinciplesModel.Instance.PrincipleAdded -= OnPrincipleAdded;

            //Habit Listeners
            HabitModel.Instance.OnHabitCreated -= OnHabitAdded;
            HabitModel.Instance.OnHabitDeleted -= OnHabitDeleted;
            HabitModel.Instance.OnHabitUpdated -= OnHabitUpdated;

            HabitVisualSettings.Instance.SettingsUpdated -= OnHabitVisualSettingsUpdated;
        }

        private void OnHabitVisualSettingsUpdated()
        {
            UpdatePrincipleList();
        }

        private void InitTutorials()
        {
            // Nothing in this view sets the header back to enabled once the tutorial step is
            // completed.
            if (TutorialModel.Instance.IsCompleted(TutorialStepType.CompleteHabit) == false)
            {
                this.HeaderControl.IsEnabled = false;
            }
        }

        #endregion

        private void OnPrincipleEdited()
        {
            //Just the text label has changed so no need to updateprincipleList,
            //PrinciplesController will update itself/rebind when needed
            PrinciplesController.OnlyRefresh();
        }

        private void OnPrincipleAdded(PrincipleWrapper obj)
        {
            UpdatePrincipleList();
        }

        private void OnPrincipleListDeleted(PrincipleListWrapper principleListWrapper)
        {
            UpdatePrincipleList();
        }

        private void OnPrincipleDeleted(PrincipleWrapper principleWrapper)
        {
            UpdatePrincipleList();
        }

        /// <summary>
        /// The list is rebuilt first, then the timeline selection may move. For example, with
        /// Monday selected and a habit active only on Wednesday, the loop checks Tuesday (no), then
        /// Wednesday (yes), selects Wednesday and returns. If no day in the next seven matches, the
        /// selection stays where it was.
        /// </summary>
        private void OnHabitAdded(HabitWrapper habitWrapper)
        {
            UpdatePrincipleList();

            // Select the day the newly created habit is active.
            if (TimelineController.SelectedDate != null)
            {
                DateTime day = TimelineController.SelectedDate.Value;
                bool habitActiveOnCurrentSelectedDay = habitWrapper.IsActiveOnDay(day.DayOfWeek);

                if (habitActiveOnCurrentSelectedDay == false)
                {
                    //if the habit doesnt show up on current selected day, find the first it shows up.
                    for (int i = 0; i < 7; ++i)
                    {
                        day = day.AddDays(1);

                        // The day delegated as the day where the habit shows up.

                        if (habitWrapper.IsActiveOnDay(day.DayOfWeek))
                        {
                            TimelineController.SelectedDate = day;
                            return;
                        }
                    }
                }
            }
        }

        private void OnHabitUpdated(HabitWrapper habitWrapper)
        {
            // No need to update the principles list, the PrinciplesController will rebind
            // its items properly.

            PrinciplesController.OnlyRefresh();
        }

        private void OnHabitDeleted(HabitWrapper habitWrapper)
        {
            UpdatePrincipleList();
        }

        /// <summary>
        /// A principle is included when the selected day is today and ShowEmptyPrinciple is on, or
        /// when it has habits for the selected day, because &amp;&amp; binds tighter than ||. So on
        /// today with that setting on, every eligible principle is shown. The comparison to today
        /// uses exact DateTime equality, so a selected date only counts as today if it equals
        /// today's midnight.
        /// </summary>
        public void UpdatePrincipleList()
        {
            var principleListCopy = HabitModel.Instance.GetAllEligiblePrinciples();

            var today = TimeUtil.GetTodayMidnight();
            var selectedDay = TimelineController.SelectedDate ?? today;

            // The same list instance is cleared and refilled on each call and then handed to the
            // controller again.
            this.currentHabitsShown.Clear();

            for (int i = 0; i < principleListCopy.Count; i++)
            {
                var principle = principleListCopy[i];

                if (selectedDay == today && HabitVisualSettings.Instance.ShowEmptyPrinciple
                    || principle.HasHabitsForDay(selectedDay))
                {
                    this.currentHabitsShown.Add(new PrinciplesForDayInfo
                    {
                        Date = selectedDay,
                        Principle = principle,
                        ShouldIncludeHabit = PrinciplesForDayInfo.DefaultShouldIncludeHabit
                    });
                }
            }

            // Orders the rows with SortPrinciplesByPriority before the controller receives them.
            this.currentHabitsShown.Sort(SortPrinciplesByPriority);

            // This vil refresh the item list.
            this.PrinciplesController.HabitsForDay = this.currentHabitsShown;
        }

        private void OnDailyInspirationUpdated(object sender, EventArgs e)
        {
        }

        private void OnReflectedUpdated(object sender, EventArgs e)
        {
        }

        private void OnHallOfFameBadgeUpdated(object sender, EventArgs e)
        {
        }

        #region Model updated

        /// <summary>
        /// User or feature-stat changes only affect the page title, so the principle list is left
        /// alone.
        /// </summary>
        private void OnUserUpdated()
        {
            this.PageTitle.UpdateTitle();
        }

        #endregion

        #region Layout

        private List<PrinciplesForDayInfo> currentHabitsShown = new List<PrinciplesForDayInfo>();

        /// <summary>
        /// Children are laid out at the fixed design width, with the height divided by the scale,
        /// and MainHolder is then scaled back. For a scale of 0.5, a height of 800 is laid out as
        /// 1600 and shows as 800 on screen.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double scale = ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);

            MainHolder.Scale = scale;

            // Layout is used as the first point where the view is on screen, so the popup is not
            // raised from the constructor.
            if (!this.initialized)
            {
                this.initialized = true;
                TriggerMoodsCheckInIfNeeded();
            }
        }

        #endregion

        #region Animation

        /// <summary>
        /// A mood habit gets the Full check-in only when it is at least
        /// DaysSinceCreationForFullMood whole days old, counted from today's midnight, and its
        /// current streak reaches MinMoodStreakForRegularCheckInType. Otherwise it gets the Quick
        /// check-in. For example, a habit created 10 days ago with a threshold of 7 but a streak of
        /// 3 against a minimum of 5 gets Quick. TimeSpan.Days drops partial days. The popup is
        /// posted to the main thread through TaskUtil with a delay argument of 500.
        /// </summary>
        private void TriggerMoodsCheckInIfNeeded()
        {
            var moodHabit = MoodsModel.Instance.GetMoodHabitForChecking(false);
            if (moodHabit != null)
            {
                bool shouldBeFullMood =
                (TimeUtil.GetTodayMidnight() - moodHabit.Created).Days >= AppMechanics.Instance.moodsSettings.DaysSinceCreationForFullMood &&
                moodHabit.CurrentStreak >= AppMechanics.Instance.moodsSettings.MinMoodStreakForRegularCheckInType;
                MoodCheckInType checkInType = shouldBeFullMood ? MoodCheckInType.Full : MoodCheckInType.Quick;
                
                TaskUtil.InvokeOnMainThread(() => MoodCheckInPopup.Show(moodHabit, TimeUtil.GetTodayMidnight(), checkInType), 500);
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Changing the timeline day rebuilds the list for the new SelectedDate.
        /// </summary>
        private void HomeScreenTimelineController_DayChanged(object sender, EventArgs e)
        {
            this.UpdatePrincipleList();
        }

        /// <summary>
        /// A positive result puts p1 after p2. The keys are checked in turn: non-mood principles
        /// come before mood principles, principles with any habits come before those with none, and
        /// principles with eligible habits on their date come before those with none that day. Ties
        /// fall back to CreatedTimestamp ascending, so older principles come first. For example,
        /// two non-mood principles that both have habits eligible today are ordered purely by
        /// creation time.
        /// </summary>
        private static int SortPrinciplesByPriority(PrinciplesForDayInfo p1, PrinciplesForDayInfo p2)
        {
            if (p1.Principle.IsMoodPrinciple && !p2.Principle.IsMoodPrinciple)
            {
                return 1;
            }
            else if (p2.Principle.IsMoodPrinciple && !p1.Principle.IsMoodPrinciple)
            {
                return -1;
            }
            else if (p1.Principle.Habits.Count == 0 && p2.Principle.Habits.Count != 0)
            {
                return 1;
            }
            else if (p2.Principle.Habits.Count == 0 && p1.Principle.Habits.Count != 0)
            {
                return -1;
            }
            else if (p1.Principle.EligibleHabitsForDay(p1.Date) == 0 && p2.Principle.EligibleHabitsForDay(p2.Date) != 0)
            {
                return 1;
            }
            else if (p2.Principle.EligibleHabitsForDay(p2.Date) == 0 && p1.Principle.EligibleHabitsForDay(p1.Date) != 0)
            {
                return -1;
            }
            else
            {
                return p1.Principle.CreatedTimestamp.CompareTo(p2.Principle.CreatedTimestamp);
            }
        }

        #endregion
    }
}
