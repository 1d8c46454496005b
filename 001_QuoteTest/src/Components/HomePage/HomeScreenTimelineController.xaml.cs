/*
 * A Xamarin.Forms home-screen control that shows a scrollable timeline of days, running from the
 * oldest habit creation date to 180 days ahead, with today selected and scrolled to the centre.
 * Changing the selection shows or hides a back-to-today bar, refreshes the day renderers and
 * raises DayChanged for listeners. The constructor subscribes to discipline model updates and the
 * finalizer detaches that handler. InitDiscipline runs once on the first layout pass and again on
 * every model update.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Components.HomePage.Renderers;
using QuoteTest.Scripts.Models.Discipline;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.HomePage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeScreenTimelineController
    {
        /// <summary>
        /// Set on the first LayoutChildren call, so layout triggers InitDiscipline only once.
        /// </summary>
        private bool initialized;

        public HomeScreenTimelineController()
        {
            InitializeComponent();

            InitDaysTimeline();

            Subscribe();
            UpdateTutorialVisibility();
        }

        ~HomeScreenTimelineController()
        {
            Unsubscribe();
        }

        private void UpdateTutorialVisibility()
        {

        }


        private void Subscribe()
        {
            DisciplineModel.Instance.ModelUpdated += OnDisciplineModelUpdated;
        }

        private void Unsubscribe()
        {
            DisciplineModel.Instance.ModelUpdated -= OnDisciplineModelUpdated;
        }

        /// <summary>
        /// Returns null when the selection is not a DateTime, for example when nothing is selected.
        /// </summary>
        public DateTime? SelectedDate
        {
            get
            {
                if (DaysList.SelectedItem is DateTime selectedDateTime) return selectedDateTime;
                return null;
            }
            set => DaysList.SelectedItem = value;
        }


        #region Days Timeline

        private void InitDaysTimeline()
        {
            DaysList.ItemTemplate = new DataTemplate(() => new HomePageDateRenderer
            {
                ParentList = DaysList,
            });

            // The end bound adds 180 days in milliseconds to now (180 × 86,400,000 =
            // 15,552,000,000), so the list covers past habit history plus about six months ahead.
            var days = TimeUtil.GetDateTimeRange(TimeUtil.ToUnixTimestamp(HabitModel.Instance.GetOldestHabitCreationDate), TimeUtil.UtcNow() + (long) TimeSpan.FromDays(180).TotalMilliseconds);
            DaysList.ItemsSource = days;

            DateTime today = TimeUtil.GetTodayMidnight();
            // IndexOf relies on DateTime equality, so today's midnight must match a list item
            // exactly; otherwise it returns -1.
            int index = days.IndexOf(today);

            Device.InvokeOnMainThreadAsync(async () =>
            {
                // The scroll is queued on the main thread and delayed 500 ms, so it runs after
                // construction has finished, not during it.
                await System.Threading.Tasks.Task.Delay(500);

                DaysList.ScrollTo(index, position: ScrollToPosition.Center, animate: false);
            });

            DaysList.SelectedItem = today;

            DaysList.RefreshRenderers();
        }

        private void OnTodayClicked(object sender, EventArgs eventArgs)
        {
            AnalyticsTracker.SendEvent("BackToTodayClicked");

            var todayMidnight = TimeUtil.GetTodayMidnight();
            // Looks up today in the same list that InitDaysTimeline assigned as ItemsSource.
            int index = (DaysList.ItemsSource as List<DateTime>).IndexOf(todayMidnight);

            DaysList.SelectedItem = todayMidnight;
            DaysList.ScrollTo(index, position: ScrollToPosition.Center);
            DaysList.RefreshRenderers();
        }

        public event EventHandler DayChanged;

        /// <summary>
        /// Non-DateTime selections are ignored, and the event is not raised for them.
        /// </summary>
        private void DaysList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AnalyticsTracker.SendEvent("ChangedHomeScreenTimelineSelection");

            DateTime today = TimeUtil.GetTodayMidnight();
            if (!(DaysList.SelectedItem is DateTime selected)) return;

            if (today.Equals(selected))
            {
                BackTodayHolder.IsVisible = false;
                BackTodayHolder.Opacity = 0;
                // Row 1 is collapsed to zero height so the hidden bar takes no space.
                ListContainer.RowDefinitions[1].Height = new GridLength(0);
            }
            else
            {
                ListContainer.RowDefinitions[1].Height = new GridLength(25);
                BackTodayHolder.IsVisible = true;
                BackTodayHolder.Opacity = 1;
                // A future date shows only the left arrow and a past date only the right arrow.
                LeftArrow.IsVisible = today <= selected;
                RightArrow.IsVisible = today >= selected;
            }

            DaysList.RefreshRenderers();
            DayChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        private void OnDisciplineModelUpdated()
        {
            InitDiscipline();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            base.LayoutChildren(x, y, width, height);
            if (!initialized)
            {
                initialized = true;
                InitDiscipline();
            }
        }

        private void InitDiscipline()
        {
        }
    }
}
