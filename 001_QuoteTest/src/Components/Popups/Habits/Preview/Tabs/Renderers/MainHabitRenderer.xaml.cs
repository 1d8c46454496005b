/*
 * Binds the inner habit view to a day record pairing the current HabitWrapper with today's
 * midnight, rebuilt whenever the binding context changes or Refresh is called.
 */
using QuoteTest.Components.Habits;
using QuoteTest.Components.Habits.Data;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Habits.Preview.Tabs.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainHabitRenderer : ContentView, IRefreshableRenderer
    {
        public MainHabitRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged() {
            base.OnBindingContextChanged();
            Refresh(); }

        public void Refresh() {
            // A null or non-HabitWrapper context leaves the inner view's previous binding
            // untouched.
            var habit = BindingContext as HabitWrapper;
            if (habit != null)
                HabitView.BindingContext = new HabitDayInfo() { Date = TimeUtil.GetTodayMidnight(), Habit = habit };
        }
    }
}
