/*
 * Lays out a habit's level track from the global list of habit names. It places one fixed-width
 * milestone per name in one grid and one stretching progress bar per gap between consecutive names
 * in another. Each time the bound HabitWrapper changes, both grids are emptied and rebuilt, so
 * children never pile up across rebindings. Column spacing for the milestones is computed
 * separately from the holder's width, so the fixed-width milestones spread across the full width.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Habits.HabitNameComponent.Data;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Habits;

namespace QuoteTest.Components.Habits.HabitNameComponent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HabitNameProgressComponent : ContentView
    {
        /// <summary>
        /// Fixed width of each milestone column; the spacing calculation below depends on this
        /// value.
        /// </summary>
        private const double SizeOfLevel = 40;

        public HabitNameProgressComponent()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is HabitWrapper habitWrapper)
                UpdateView(habitWrapper);
        }

        private void UpdateView(HabitWrapper habitWrapper)
        {
            var habitNames = AppMechanics.Instance.habitSettings.GetAllHabitNames();

            UpdateLevels(habitWrapper, habitNames);
            UpdateProgressBar(habitWrapper, habitNames);
        }

        private void UpdateLevels(HabitWrapper habitWrapper, System.Collections.Generic.List<Scripts.Messages.AppMechanics.HabitSettings.HabitName> habitNames)
        {
            // Columns and children are cleared before rebuilding so that a repeated binding does
            // not add duplicates.
            MilestonesHolder.Children.Clear();
            MilestonesHolder.ColumnDefinitions.Clear();
            for (var i = 0; i < habitNames.Count; i++)
            {
                var habitNameMilestoneData = new HabitNameMilestoneData()
                {
                    HabitName = habitNames[i],
                    CurrentLevel = habitWrapper.Level
                };
                var habitNameMilestone = new HabitNameMilestone()
                {
                    BindingContext = habitNameMilestoneData
                };

                MilestonesHolder.ColumnDefinitions.Add(new ColumnDefinition {Width = new GridLength(SizeOfLevel)});
                // Milestone i goes in column i, which keeps the milestones in the same order as
                // the habit names list.
                Grid.SetColumn(habitNameMilestone, i);

                MilestonesHolder.Children.Add(habitNameMilestone);
            }
        }

        private void UpdateProgressBar(HabitWrapper habitWrapper,
            System.Collections.Generic.List<Scripts.Messages.AppMechanics.HabitSettings.HabitName> habitNames)
        {
            ProgressControl.Children.Clear();
            ProgressControl.ColumnDefinitions.Clear();
            // With n names there are n - 1 gaps, so this builds n - 1 bars. For example, names
            // starting at levels 0, 5 and 10 give bars for 0–5 and 5–10. An empty list or a single
            // name gives no bars.
            for (var i = 0; i < habitNames.Count - 1; i++)
            {
                var habitProgressData = new HabitProgressData()
                {
                    StartLevel = habitNames[i].StartLevel,
                    EndLevel = habitNames[i + 1].StartLevel,
                    CurrentLevel = habitWrapper.Level
                };
                var habitNameProgressBar = new HabitNameProgressBar()
                {
                    BindingContext = habitProgressData
                };

                // Star columns share the width equally, so every segment bar is the same width
                // whatever its level range.
                ProgressControl.ColumnDefinitions.Add(new ColumnDefinition
                {
                    Width = new GridLength(1, GridUnitType.Star) 
                });
                
                Grid.SetColumn(habitNameProgressBar, i);

                ProgressControl.Children.Add(habitNameProgressBar);
            }
        }
        
        private void MilestonesHolder_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (WidthProperty.PropertyName.Equals(e.PropertyName))
            {
                var habitNames = AppMechanics.Instance.habitSettings.GetAllHabitNames();
                // The width left after the fixed milestone columns is split among the gaps between
                // them. For example, a width of 400 with 5 names gives (400 - 200) / 4 = 50.
                // Math.Max keeps the divisor at least 1 when there are zero or one names.
                MilestonesHolder.ColumnSpacing = 
                    (MilestonesHolder.Width - (habitNames.Count * SizeOfLevel)) / Math.Max(1, habitNames.Count - 1);
            }
        }
    }
}
