/*
 * Shows one habit category card whose image, name and description are copied from a
 * HabitCategoryExample binding context each time the context changes or Refresh is called. Taps
 * and example selections are logged to analytics and then re-raised as Tapped and SelectedHabit
 * for a parent to handle. The expanded state is read and written through HabitExpander.
 */
using System;
using QuoteTest.Components.Utilities;
using static QuoteTest.Scripts.Messages.AppMechanics.HabitSettings;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Habits.Creating.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HabitCategoryRenderer : ContentView, IRefreshableRenderer
    {
        public event EventHandler Tapped;
        public event EventHandler<HabitWrapper> SelectedHabit;
        
        public HabitCategoryRenderer()
        {
            InitializeComponent();
        }

        public void Refresh()
        {
            // With a null or differently typed binding context, nothing is updated and the
            // previous content stays.
            if (BindingContext is HabitCategoryExample habitCategory)
            {
                UpdateView(habitCategory);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Refresh();
        }

        private void UpdateView(HabitCategoryExample habitCategoryExample)
        {
            PreviewImage.Source = habitCategoryExample.Image;
            ExampleNameLabel.Text = habitCategoryExample.Name;
            DescirptionLanel.Text = habitCategoryExample.Description;
        }

        public void OnTapped(object sender, EventArgs e)
        {
            if (BindingContext is HabitCategoryExample habit)
            {
                // IsExpanded is read before Tapped handlers run, so it logs the state before they
                // act.
                AnalyticsTracker.SendEvent("HabitCategoryTapped",
                    "CategoryName", habit.Name,
                    "IsExpanded", IsExpanded.ToString());
            }

            // Tapped is raised even without a bound category; only the analytics event is skipped.
            Tapped?.Invoke(this, e);
        }

        public bool IsExpanded
        {
            get => HabitExpander.IsExpanded;
            set => HabitExpander.IsExpanded = value;
        }

        private void HabitExamplesHolder_OnOnSelectedHabit(object sender, HabitWrapper e)
        {
            AnalyticsTracker.SendEvent("HabitExampleSelected", "HabitName", e.Name);
            // The inner event's sender is forwarded unchanged, not this renderer.
            SelectedHabit?.Invoke(sender, e);
        }
    }
}
