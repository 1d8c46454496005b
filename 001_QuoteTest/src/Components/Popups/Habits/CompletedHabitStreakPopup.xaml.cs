/*
 * Shows a habit's current streak in a modal popup at most once per calendar day. ShowIfNeeded
 * compares the stored date under ShownStreakKey with today's midnight, records today, then pushes
 * the popup. The popup lays out at a fixed design width and scales to fit, accepts taps only after
 * its appear animation, and closes on a tap. On close, it schedules the rate-this-app streak
 * handler on the main thread.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.RateThisApp;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Habits
{
    public partial class CompletedHabitStreakPopup : RPopup
    {
        private HabitWrapper habit;

        private const string ShownStreakKey = "ShownStreakKey";

        public CompletedHabitStreakPopup(HabitWrapper habitWrapper)
        {
            InitializeComponent();

            habit = habitWrapper;

            UpdateView();
        }

        public static Task Show(HabitWrapper habitWrapper)
        {
            return PopupManager.PushModalAsync(new CompletedHabitStreakPopup(habitWrapper), true);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double scale = ViewUtility.CalculateScaleForWidth(width);

            // Children lay out at the design width, with the height divided by scale. Scaling
            // MainHolder then stretches that layout to the real width.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);

            MainHolder.Scale = scale;
        }
        
        public static Task ShowIfNeeded(HabitWrapper habitWrapper)
        {
            DateTime todayMidnight = TimeUtil.GetTodayMidnight();

            // The stored time is reduced to its date, so any time earlier today counts as already
            // shown and the method returns null.
            if (UserPlayerPrefs.HasKey(ShownStreakKey) &&
                TimeUtil.GetDateZeroTime(UserPlayerPrefs.GetObject<DateTime>(ShownStreakKey)) == todayMidnight)
            {
                return null;
            }
            
            // Today is recorded before the popup is pushed, so a second call on the same day skips
            // it.
            UserPlayerPrefs.AddObject(ShownStreakKey, todayMidnight);
            
            return Show(habitWrapper);
        }

        private void UpdateView()
        {
            StreakLabel.Text = $"Streak {habit.CurrentStreak}";
        }

        private void OnHolderTapped(object sender, EventArgs e)
        {
            Close(true);
        }

        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();

            // MainHolder starts taking input only here, so taps during the opening animation do
            // not close the popup.
            MainHolder.InputTransparent = false;
        }

        public override void OnClose()
        {
            base.OnClose();
            
            TaskUtil.InvokeOnMainThread(RateThisAppManager.OnStreakIncreased, 600);
        }
    }
}
