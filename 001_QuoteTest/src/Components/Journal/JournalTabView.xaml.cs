/*
 * Shows the journal tab as either the real journal view or a locked placeholder, depending on
 * whether the journal feature is unlocked. The constructor runs this check once and subscribes to
 * habit creation on the shared HabitModel instance, so each new habit runs the check again with
 * animation. The finalizer removes that subscription. Selecting the tab is passed on to the inner
 * journal view only after it has been loaded.
 */
using System.Threading.Tasks;
using QuoteTest.Components.Habits;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Progression;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Journal
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JournalTabView : ContentView, Utilities.IRTabPage
    {
        public JournalTabView()
        {
            InitializeComponent();
            // This async void call is not awaited, so the constructor returns before any fade-in
            // finishes.
            UpdateFeatureVisibility();

            HabitModel.Instance.OnHabitCreated += OnHabitCreated;
        }

        ~JournalTabView()
        {
            HabitModel.Instance.OnHabitCreated -= OnHabitCreated;
        }

        public void OnSelected()
        {
            // The inner view exists only after LoadView, so a tab that is still locked has nothing
            // to pass the selection to.
            if (JournalView.IsLoaded)
            {
                JournalView view = JournalView.Content as JournalView;
                view?.OnSelected();
            }
        }

        private void OnHabitCreated(HabitWrapper obj)
        {
            UpdateFeatureVisibility(true);
        }

        /// <summary>
        /// async void means callers cannot await this method, and exceptions thrown after an await
        /// are not returned to them.
        /// </summary>
        private async void UpdateFeatureVisibility(bool animate = false)
        {
            if (ProgressionUtil.IsFeatureUnlocked(FeatureId.Journal))
            {
                JournalView.IsVisible = true;
                LockedView.IsVisible = false;

                // This guard keeps repeated calls, one per created habit, from loading the view
                // again once it is unlocked.
                if (!JournalView.IsLoaded)
                {
                    JournalView.LoadView();

                    if (animate)
                    {
                        // On an unlock caused by a new habit, the view stays hidden for 1000 ms
                        // and then fades to full opacity over 400 ms.
                        JournalView.Opacity = 0;
                        await Task.Delay(1000);
                        await JournalView.FadeTo(1, 400);
                    }
                }
            }
            else
            {
                JournalView.IsVisible = false;

                LockedInfo info = new LockedInfo();
                FeatureInfo featureInfo = FeatureInfos.GetFeatureInfoById(FeatureId.Journal);
                info.FeatureName = featureInfo.Title;
                info.FeatureDescription = featureInfo.Description;

                info.ImageSourceKey = "JournalLocked";

                HabitConstraints constraints =
                    Scripts.Messages.AppMechanics.AppMechanics.Instance.featureInfos
                        .GetHabitConstraintsForFeature(FeatureId.Journal);
                // With no habit constraint for the journal, NumOfHabitsNeeded keeps the value
                // LockedInfo gives it by default.
                if (constraints != null)
                {
                    info.NumOfHabitsNeeded = constraints.NumOfHabits;
                }

                LockedView.BindingContext = info;
                // The binding context is replaced on every call, but the locked view is loaded
                // only the first time.
                if (!LockedView.IsLoaded)
                {
                    LockedView.LoadView();
                }
            }
        }
    }
}
