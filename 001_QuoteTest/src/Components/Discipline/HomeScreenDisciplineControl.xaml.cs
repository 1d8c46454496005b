/*
 * Shows today's and this week's habit completion, each as a bar, a percentage label and a
 * countdown to the end of its period. The constructor renders both sections once and subscribes to
 * the shared HabitModel's created, updated and deleted events. Each of these events redraws both
 * sections, and the finalizer removes the subscriptions.
 */
using System;
using QuoteTest.Scripts.Models.Discipline;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Discipline {
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class HomeScreenDisciplineControl : ContentView
    {
        public float CornerRadius => MainFrame.CornerRadius;

        public HomeScreenDisciplineControl()
        {
            InitializeComponent();
            // The first render happens before the event subscriptions, so the view is filled even
            // if no habit event ever fires.
            UpdateView();
            
            HabitModel.Instance.OnHabitUpdated += OnHabitUpdated;
            HabitModel.Instance.OnHabitCreated += OnHabitCreated;
            HabitModel.Instance.OnHabitDeleted += OnHabitDeleted;
   
        }

        ~HomeScreenDisciplineControl()
        {
            HabitModel.Instance.OnHabitUpdated -= OnHabitUpdated;
            HabitModel.Instance.OnHabitCreated -= OnHabitCreated;
            HabitModel.Instance.OnHabitDeleted -= OnHabitDeleted;
        }


        private void OnHabitUpdated(Scripts.Messages.Habits.HabitWrapper obj)
        {
            UpdateView();
        }

        private void OnHabitDeleted(Scripts.Messages.Habits.HabitWrapper obj)
        {
            UpdateView();
        }

        private void OnHabitCreated(Scripts.Messages.Habits.HabitWrapper obj)
        {
            UpdateView();
        }

        private void UpdateView()
        { 
            UpdateToday();
            UpdateThisWeek();
        }
        
        private void UpdateToday()
        {
            var discipline = DisciplineModel.Instance.GetSnapshotForToday();
            TodayBar.UpdateView(discipline, true);
            TodayProgressLabel.Text = discipline.GetCompletionPercentage();
            
            // Time remaining until the next midnight. Only whole units are shown, so at 22:30 it
            // reads "1h left", and at 23:20 Hours is 0, so it reads "40m left".
            var timeLeft = (TimeUtil.GetTodayMidnight().AddDays(1) - DateTime.Now);
            if (timeLeft.Hours > 0) {
                TodayTimeLeft.Text = $"{timeLeft.Hours}h left";
            } else {
                TodayTimeLeft.Text = $"{timeLeft.Minutes}m left";
            }
        }
        
        private void UpdateThisWeek()
        {
            var discipline = DisciplineModel.Instance.GetSnapshotForWeek();
            WeekBar.UpdateView(discipline, true);
            WeekProgressLabel.Text = discipline.GetCompletionPercentage();
            
            // Sunday's zero time plus 24 hours is the midnight that ends that Sunday. For example,
            // on Friday at 10:00 the remainder is 2 days 14 hours, which shows "2d 14h left".
            var timeLeft = (TimeUtil.GetDateZeroTime(TimeUtil.ForwardToDayOfWeek(TimeUtil.GetTodayMidnight(), DayOfWeek.Sunday)).AddHours(24) - DateTime.Now);

            // Minutes are shown only when both the day and hour parts are zero, and hours are left
            // out when they are exactly zero.
            if (timeLeft.Days > 0) {
                if (timeLeft.Hours > 0) {
                    WeekTimeLeft.Text = $"{timeLeft.Days}d {timeLeft.Hours}h left";
                } else {
                    WeekTimeLeft.Text = $"{timeLeft.Days}d left";
                }
            } else {
                if (timeLeft.Hours > 0) {
                    WeekTimeLeft.Text = $"{timeLeft.Hours}h left";
                } else {
                    WeekTimeLeft.Text = $"{timeLeft.Minutes}m left";
                }
            }

        }
        
        
    }
}
