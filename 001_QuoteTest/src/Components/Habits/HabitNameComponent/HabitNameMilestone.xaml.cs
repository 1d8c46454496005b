/*
 * Shows one milestone of a habit name's level path: when the binding context becomes milestone
 * data, it fills in the name and start level and picks a reached or unreached style by comparing
 * the current level with the milestone's start level.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuoteTest.Components.Habits.HabitNameComponent.Data;

namespace QuoteTest.Components.Habits.HabitNameComponent
{
    /// <summary>
    /// Displays a milestone in the level path of a habit name.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HabitNameMilestone : ContentView
    {
        public HabitNameMilestone()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context, including null, leaves the view unchanged.
            if (BindingContext is HabitNameMilestoneData habitNameMilestoneData)
            {
                this.UpdateView(habitNameMilestoneData);
            }
        }

        /// <summary>
        /// Updates the view
        /// </summary>
        /// <param name="habitNameMilestoneData">The data containing the HabitName and CurrentLevel</param>
        private void UpdateView(HabitNameMilestoneData habitNameMilestoneData)
        {
            this.LevelName.Text = habitNameMilestoneData.HabitName.Name;
            this.LevelLabel.Text = habitNameMilestoneData.HabitName.StartLevel.ToString();

            // A milestone counts as reached once the current level equals or passes its start
            // level; with start level 5, level 5 is reached and level 4 is not.
            if (habitNameMilestoneData.CurrentLevel >= habitNameMilestoneData.HabitName.StartLevel)
            {
                // Dynamic resources keep following later changes to these resource keys without
                // calling this again.
                this.MainFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "LevelProgressBar");
                this.InnerFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "LevelProgressBar");
                this.LevelLabel.SetDynamicResource(Label.TextColorProperty, "AlwaysWhite");
                this.LevelLabel.Opacity = 1;
            }
            else
            {
                this.MainFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrincipleReflectFrameColor");
                this.InnerFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "TransparentColor");
                this.LevelLabel.SetDynamicResource(Label.TextColorProperty, "AlwaysBlack");
                // Unreached milestones show their level number dimmed.
                this.LevelLabel.Opacity = 0.6f;
            }
        }
    }
}
