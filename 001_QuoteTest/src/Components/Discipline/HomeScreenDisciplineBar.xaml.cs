/*
 * Draws a horizontal progress bar from a DisciplineSnapshot by turning its Completed, InProgress,
 * Max and Goal values into star-sized grid column widths, measured against a scale of the larger
 * of Max and Goal. UpdateView sets those widths, either animated from the previously applied
 * snapshot or set directly. It also sets the frame corner radii and the labels, stores the
 * snapshot in prevSnapshot, and slides the goal marker to Goal/Max of the goal grid's width. Width
 * changes on GoalGrid reposition the marker from that stored snapshot. The CornerRadius and
 * ReverseGoalLayout properties are applied through the OnPropertyChanged override rather than
 * through binding callbacks.
 */
using System;
using System.ComponentModel;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models.Discipline;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Discipline
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomeScreenDisciplineBar : ContentView
    {
        public static readonly BindableProperty ReverseGoalLayoutProperty =
            BindableProperty.Create("ReverseGoalLayout",
                typeof(bool),
                typeof(HomeScreenDisciplineBar),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: null);

        //desired corner Radius
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create("CornerRadius",
                typeof(float),
                typeof(HomeScreenDisciplineBar),
                defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: null);

        /// <summary>
        /// Last snapshot applied by UpdateView; it is the start point for the next animation and
        /// the source for the goal position, and stays null until the first update.
        /// </summary>
        private DisciplineSnapshot prevSnapshot;

        public HomeScreenDisciplineBar()
        {
            InitializeComponent();
        }

        public bool ReverseGoalLayout
        {
            get => (bool) GetValue(ReverseGoalLayoutProperty);
            set => SetValue(ReverseGoalLayoutProperty, value);
        }

        public float CornerRadius
        {
            get => (float) GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // TryReverseGoalLayout runs on every change of the property and never reads its value.
            if (ReverseGoalLayoutProperty.PropertyName.Equals(propertyName))
                TryReverseGoalLayout();
            else if (CornerRadiusProperty.PropertyName.Equals(propertyName)) SetCornerRadius();
        }

        private void SetCornerRadius()
        {
            MaximumProgressRate.CornerRadius = CornerRadius;
            // Shifts each frame left by the radius, so a radius of 8 gives a left margin of -8.
            MaximumProgressRate.Margin = new Thickness(-CornerRadius, 0, 0, 0);
            InProgressFrame.CornerRadius = CornerRadius;
            InProgressFrame.Margin = new Thickness(-CornerRadius, 0, 0, 0);
            CompleteFrame.CornerRadius = CornerRadius;
            CompleteFrame.Margin = new Thickness(-CornerRadius, 0, 0, 0);
        }

        private void TryReverseGoalLayout()
        {
            GoalLayout.RaiseChild(GoalLabel);
            // Thickness takes (left, top, right, bottom), so passing Bottom then Top swaps them:
            // (0,4,0,10) becomes (0,10,0,4).
            GoalLayout.Margin = new Thickness(GoalLayout.Margin.Left, GoalLayout.Margin.Bottom,
                GoalLayout.Margin.Right, GoalLayout.Margin.Top);
        }

        public void UpdateView(DisciplineSnapshot disciplineSnapshot, bool animate = true)
        {
            try
            {
                // The scale must cover both values, for example Max 10 and Goal 12 give a scale of
                // 12.
                var scaleMax = Math.Max(disciplineSnapshot.Max, disciplineSnapshot.Goal);
                var finalCompletedColumn = disciplineSnapshot.Completed;

                // A small positive completed count is raised so it stays visible: with a scale of
                // 20 and Completed 1, 1/20 = 0.05 is under 0.15, so the column becomes floor(3) =
                // 3.
                if (finalCompletedColumn / (double) scaleMax < 0.15 && finalCompletedColumn > 0)
                    finalCompletedColumn = (int) Math.Floor(0.15 * scaleMax);

                var finalInProgressColumn = finalCompletedColumn + disciplineSnapshot.InProgress;
                // The in-progress segment is stacked after the completed one, and the column to
                // its right fills the rest of the scale, clamped at 0.
                var finalInProgressColumnRight = Math.Max(scaleMax - finalInProgressColumn, 0);

                if (animate)
                {
                    // Stops any running width animation on this grid so the new one does not fight
                    // it.
                    InProgressGrid.AbortAnimation("GridAnimation");

                    // Starts from the previous snapshot's raw sum, not from the raised completed
                    // value.
                    var prevProgressColumn = prevSnapshot != null
                        ? prevSnapshot.InProgress + prevSnapshot.Completed
                        : 0;
                    prevProgressColumn = Math.Max(prevProgressColumn, 0);

                    // Interpolates the star width over 1250 ms, ticking every 16 ms.
                    new Animation(d => { InProgressColumn.Width = new GridLength(d, GridUnitType.Star); },
                            prevProgressColumn, finalInProgressColumn)
                        .Commit(InProgressGrid, "GridAnimation", 16, 1250);
                }
                else
                {
                    InProgressColumn.Width = new GridLength(finalInProgressColumn, GridUnitType.Star);
                }

                InProgressColumnLeft.Width = new GridLength(finalInProgressColumnRight, GridUnitType.Star);
                // The frame's corners are squared when the bar reaches exactly the goal.
                InProgressFrame.CornerRadius =
                    finalInProgressColumn == disciplineSnapshot.Goal ? 0 : CornerRadius;

                if (animate)
                {
                    CompletedGrid.AbortAnimation("GridAnimation");
                    var prevCompleted = prevSnapshot?.Completed ?? 0;
                    new Animation(d => { CompleteColumn.Width = new GridLength(d, GridUnitType.Star); }, prevCompleted,
                            finalCompletedColumn)
                        .Commit(CompletedGrid, "GridAnimation", 16, 1250);
                }
                else
                {
                    // Without animation, the raw Completed count is used rather than the raised
                    // value.
                    CompleteColumn.Width = new GridLength(disciplineSnapshot.Completed, GridUnitType.Star);
                }

                CompleteColumnLeft.Width = new GridLength(scaleMax - disciplineSnapshot.Completed,
                    GridUnitType.Star);
                CompleteFrame.CornerRadius =
                    disciplineSnapshot.Completed == disciplineSnapshot.Goal ? 0 : CornerRadius;

                EarnedPointsLabel.Text = disciplineSnapshot.Completed.ToString();
                GoalLabel.Text = disciplineSnapshot.Goal.ToString();

                MaximumProgressRate.CornerRadius =
                    disciplineSnapshot.Goal == disciplineSnapshot.Max ? 0 : CornerRadius;

                MaximumColumn.Width = new GridLength(disciplineSnapshot.Max, GridUnitType.Star);
                MaximumColumnLeft.Width = new GridLength(scaleMax - disciplineSnapshot.Max, GridUnitType.Star);

                // Stored before positioning the marker, because CalculatePositionForGridGoal reads
                // prevSnapshot.
                prevSnapshot = disciplineSnapshot;
                CalculatePositionForGridGoal();
            }
            catch (Exception e)
            {
                // Errors are reported to analytics and swallowed, so the bar may be left partly
                // updated.
                AnalyticsTracker.TrackError(e,
                    $"$Failed to update discipline bar = {disciplineSnapshot.Completed}, {disciplineSnapshot.Goal}," +
                    $" {disciplineSnapshot.Max}, {disciplineSnapshot.InProgress}");
            }
        }

        private void GoalGrid_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The marker offset depends on the measured width, so it is recomputed each time the
            // width changes.
            if (WidthProperty.PropertyName.Equals(e.PropertyName))
                CalculatePositionForGridGoal();
        }

        private void CalculatePositionForGridGoal()
        {
            if (prevSnapshot == null) return;

            // Goal 6, Max 10, a grid width of 200 and WidthRequest 40 give 0.6 * 200 - 20 = 100,
            // which centres the marker at 60% of the width. A goal above Max pins the marker to
            // the right end.
            var goalRatio = prevSnapshot.Goal / (double) prevSnapshot.Max;
            if (goalRatio <= 1)
                GoalLayout.TranslationX = GoalGrid.Width * goalRatio - GoalLayout.WidthRequest / 2;
            else //if goal is greater than max
                GoalLayout.TranslationX = GoalGrid.Width - GoalLayout.WidthRequest / 2;
        }
    }
}
