/*
 * Shows how far a habit's level has moved through one segment between two level thresholds.
 * Setting a HabitProgressData as the binding context sets the bar's fill at once, and
 * AnimateProgress can later tween the fill between two values over a given time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Habits.HabitNameComponent.Data;

namespace QuoteTest.Components.Habits.HabitNameComponent
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HabitNameProgressBar : ContentView
    {
        public HabitNameProgressBar()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is HabitProgressData habitProgressData)
                UpdateView(habitProgressData);
        }

        private void UpdateView(HabitProgressData habitProgressData)
        {
            var levelDiff = habitProgressData.EndLevel - habitProgressData.StartLevel;
            var currentPogress = habitProgressData.CurrentLevel - habitProgressData.StartLevel;

            // Fill is the fraction of the segment covered. For example, StartLevel 5, EndLevel 10
            // and CurrentLevel 7 gives 2 / 5 = 0.4. Equal start and end levels make this a float
            // division by zero, which yields infinity or NaN rather than throwing.
            ProgressBar.Progress = (float) currentPogress / levelDiff;
        }

        public void AnimateProgress(double from, double to, uint duration)
        {
            Animation progressAnimation = new Animation(
                callback: d => ProgressBar.Progress = (float) d,
                start: from,
                end: to,
                easing: Easing.Linear);

            // The rate of 16 ms per frame gives roughly 60 updates per second.
            progressAnimation.Commit(
                owner: this,
                name: "ProgressBar",
                rate: 16,
                length: duration,
                easing: Easing.Linear);
        }
    }
}
