/*
 * Shows a modal popup that animates a habit reaching a new level. The constructor fills in the
 * habit name and decides whether a name-change section applies, by comparing the level names of
 * the previous and new levels. OnStart starts the animation sequence without awaiting it. The
 * sequence counts the streak up to the old level's cap, switches the level, progress bar and cap
 * to the new level, and, if the name changed, fades in the name section and fills its bar.
 * Background taps and the back button return a flag that the sequence sets only at its end.
 */
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;
using System.Collections.Generic;
using Xamarin.Forms;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Components.Habits;
using QuoteTest.Components.Habits.HabitNameComponent.Data;

namespace QuoteTest.Components.Popups.Habits.LevelUp {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HabitLevelUpPopup : RPopup {

        /// <summary>
        /// Its Level is treated as the level just reached, so Level - 1 is the level being left.
        /// </summary>
        private Scripts.Messages.Habits.HabitWrapper habitWrapper;
        /// <summary>
        /// Stays false until LevelUpSequence completes.
        /// </summary>
        private bool animationFinished;

        public HabitLevelUpPopup (Scripts.Messages.Habits.HabitWrapper habitWrapper) {
            InitializeComponent();
            this.habitWrapper = habitWrapper;
            InitializeView();
        }

        private void InitializeView() {
            HabitName.Text = habitWrapper.Name;
            QuoteTest.Scripts.Messages.AppMechanics.HabitSettings.HabitLevel habitLevel = AppMechanics.Instance.habitSettings.GetLevelInfo(habitWrapper.Level - 1);
            QuoteTest.Scripts.Messages.AppMechanics.HabitSettings.HabitLevel nextHabitLevel = AppMechanics.Instance.habitSettings.GetLevelInfo(habitWrapper.Level);

            // The section starts transparent so that LevelUpSequence can fade it in; IsVisible
            // decides whether that part runs at all.
            NameChangeHolder.Opacity = 0;
            NameChangeHolder.IsVisible = !habitLevel.name.Equals(nextHabitLevel.name);
        }

        protected override void LayoutChildren( double x, double y, double width, double height ) {
            // The layout runs at the fixed design width, with the height divided by the scale, and
            // MainHolder is then scaled. For example, a scale of 1.5 and a height of 900 give a
            // layout height of 600.
            var scale = ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren( x, y, ViewUtility.MadeForWidth, height / scale );
            MainHolder.Scale = scale;
        }

        public static Task Show(Scripts.Messages.Habits.HabitWrapper habitWrapper) {
            return PopupManager.PushModalAsync(new HabitLevelUpPopup(habitWrapper), true);
        }

        protected override void OnStart() {
            base.OnStart();
            // Not awaited: OnStart returns while the sequence keeps running.
            LevelUpSequence();
        }

        private async Task LevelUpSequence() {
            var habitLevel = AppMechanics.Instance.habitSettings.GetLevelInfo(habitWrapper.Level - 1);
            int startStreak = AppMechanics.Instance.habitSettings.GetMinStreakForMyLevel(habitLevel.level);
            // For example, a minimum streak of 10 and a diff of 5 show "10" and "of 15", and the
            // counter runs from 10 to 15 while the bar fills over 2000 ms.
            int maxStreak = startStreak + habitLevel.diff;
            StreakValue.Text = (startStreak).ToString();
            StreakLabel.Text = "of " + (maxStreak).ToString();
            ProgressBar.AnimatedProgress = 1F;
            ProgressBar.AnimationLength = 2000;
            ProgressBar.StartProgressToAnimation();
            LevelText.Text = (habitWrapper.Level - 1).ToString();

            await AnimationUtils.AnimateLabelChangeValue(StreakValue, startStreak, maxStreak, 2000, Xamarin.Forms.Easing.Linear);

            LevelText.Text = (habitWrapper.Level).ToString();
            // The bar is reset to empty and then animated to CurrentStreak divided by the new cap.
            // For example, a streak of 15 with a cap of 25 gives 0.6.
            ProgressBar.Progress = 0;
            var newLevelSettings = AppMechanics.Instance.habitSettings.GetLevelInfo(habitWrapper.Level);
            await Task.Delay(300);
            startStreak = AppMechanics.Instance.habitSettings.GetMinStreakForMyLevel(newLevelSettings.level);
            maxStreak = startStreak + newLevelSettings.diff;
            ProgressBar.AnimatedProgress = (double)habitWrapper.CurrentStreak / (maxStreak);
            ProgressBar.AnimationLength = 800;
            ProgressBar.StartProgressToAnimation();

            // The cap label fades out, changes its text while hidden, then fades back in.
            await StreakLabel.FadeTo(0,400);
            StreakLabel.Text = "of " + (maxStreak).ToString();
            await StreakLabel.FadeTo(1,400);

            if( NameChangeHolder.IsVisible ) {
                QuoteTest.Scripts.Messages.AppMechanics.HabitSettings.HabitLevel prevLevel = AppMechanics.Instance.habitSettings.GetLevelInfo(habitWrapper.Level - 1);
                QuoteTest.Scripts.Messages.AppMechanics.HabitSettings.HabitLevel newLevel = AppMechanics.Instance.habitSettings.GetLevelInfo(habitWrapper.Level);

                List<HabitSettings.HabitName> names = AppMechanics.Instance.habitSettings.GetAllHabitNames();
                HabitSettings.HabitName prevName = names.Find( ( HabitSettings.HabitName n ) => {
                    return n.Name.Equals( prevLevel.name );
                } );
                HabitSettings.HabitName newName = names.Find( ( HabitSettings.HabitName n ) => {
                    return n.Name.Equals( newLevel.name );
                } );

                // A copy is made with StartLevel set to the previous level for the old-name
                // milestone.
                prevName = new HabitSettings.HabitName() { Name = prevName.Name, StartLevel = habitWrapper.Level - 1 };

                PrevName.BindingContext = new HabitNameMilestoneData() { CurrentLevel = prevName.StartLevel, HabitName = prevName };
                // The new name is first shown at the previous level, then rebound to the reached
                // level once the bar has filled.
                NewName.BindingContext = new HabitNameMilestoneData() { CurrentLevel = habitWrapper.Level - 1, HabitName = newName };

                var progressDuration = 1500U;

                await NameChangeHolder.FadeTo( 1, 400 );

                NameProgressBar.AnimateProgress( 0, 1, progressDuration );

                // AnimateProgress is not awaited, so this delay, equal to its duration, holds the
                // rebind until the fill ends.
                await Task.Delay( (int)progressDuration );

                NewName.BindingContext = new HabitNameMilestoneData() { CurrentLevel = habitWrapper.Level, HabitName = newName };
            }

            animationFinished = true;
        }

        protected override bool OnBackgroundClicked() {
            return animationFinished;
        }

        public override bool CloseOnBackButtonPressed() {
            return animationFinished;
        }
    }
}
