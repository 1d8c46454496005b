/*
 * Shows one month of a habit calendar as a Monday-first grid of day cells, and moves between
 * months with arrow taps or swipes. Setting HabitWrapper resets the shown month to the habit's
 * current date and fills the grid. Each move changes selectedDate and then rebuilds every cell
 * through LoadDays. Rows the month doesn't reach are collapsed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Habits.Calendar.ViewModels;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Habits.Calendar
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MonthView : ContentView
    {
        /// <summary>
        /// Any day within the month being shown; only its year and month are used for layout.
        /// </summary>
        private DateTime selectedDate;
        private HabitWrapper habit;

        /// <summary>
        /// The DayView children of DaysControl, in child order, so cell N gets the Nth consecutive
        /// date.
        /// </summary>
        private readonly List<DayView> _dayViews = new List<DayView>();

        public HabitWrapper HabitWrapper
        {
            get => habit;
            set
            {
                habit = value;
                // Each new habit jumps the view back to the habit's own month.
                selectedDate = habit.CurrentDate;
                LoadDays();
            }
        }

        public MonthView()
        {
            InitializeComponent();

            InitializeDays();
        }

        private void InitializeDays()
        {
            foreach (var day in DaysControl.Children.OfType<DayView>())
            {
                _dayViews.Add(day);
            }
        }

        private void LoadDays()
        {
            var date = new DateTime(selectedDate.Year, selectedDate.Month, 1);
            // DayOfWeek counts Sunday as 0, so this is the offset back to the Monday on or before
            // the 1st, e.g. a Wednesday 1st gives 1 - 3 = -2.
            var difference = 1 - (int)date.DayOfWeek;

            // The invariant culture keeps the month name the same whatever the device language.
            MonthName.Text = selectedDate.ToString("MMMM", CultureInfo.InvariantCulture);
            YearSpan.Text = " " + (selectedDate.Year).ToString();

            if (TimeUtil.DatesAreInSameMonth(habit.CurrentDate, selectedDate))
            {
                MonthName.SetDynamicResource(Span.TextColorProperty, "PageSubTitleColor");
                YearSpan.SetDynamicResource(Span.TextColorProperty, "PageSubTitleColor");
            }
            else
            {
                MonthName.SetDynamicResource(Span.TextColorProperty, "DefaultTextColor");
                YearSpan.SetDynamicResource(Span.TextColorProperty, "DefaultTextColor");
            }

            // A Sunday 1st gives +1, which would skip the 1st, so it becomes -6 (the previous
            // Monday).
            if (difference > 0)
                difference -= 7;

            DateTime firstDayOnDayControl = date.AddDays(difference);

            foreach (var dayView in _dayViews)
            {
                var day = date.AddDays(difference++);
                // The flag marks whether the cell's date falls in the shown month, as opposed to a
                // spill-over day from a neighbouring month.
                var dayVM = new DayViewModel(day, day.Month == selectedDate.Month, habit);

                dayView.BindingContext = dayVM;
            }

            // Counts the days from the first shown Monday to the month's end; adding one day makes
            // the count include both ends.
            TimeSpan dif = (date.ForwardToEndOfMonth() - firstDayOnDayControl) + TimeSpan.FromDays(1.0);
            var amountOfRows = (int)Math.Ceiling(dif.TotalDays / 7.0);

            for (int i = 0; i < DaysControl.RowDefinitions.Count; i++)
            {
                var row = DaysControl.RowDefinitions[i];

                if (i < amountOfRows)
                {
                    row.Height = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    row.Height = new GridLength(0, GridUnitType.Absolute);
                }

            }
        }


        void LeftArrow_OnOnTapped(object sender, EventArgs e)
        {
            MoveToPreviousMonth();
        }

        void RightArrow_OnOnTapped(object sender, EventArgs e)
        {
            MoveToNextMonth();
        }

        private void MoveToPreviousMonth()
        {
            selectedDate = selectedDate.AddMonths(-1);

            // Hidden before the rebuild so the new dates appear with a 500 ms fade-in.
            DaysControl.Opacity = 0.0;
            LoadDays();
            DaysControl.FadeTo(1.0, 500);
        }

        private void MoveToNextMonth()
        {
            selectedDate = selectedDate.AddMonths(1);

            DaysControl.Opacity = 0.0;
            LoadDays();
            DaysControl.FadeTo(1.0, 500);
        }

        private void OnSwipedLeft(object sender, SwipedEventArgs e)
        {
            MoveToNextMonth();
        }

        private void OnSwipedRight(object sender, SwipedEventArgs e)
        {
            MoveToPreviousMonth();
        }
    }
}
