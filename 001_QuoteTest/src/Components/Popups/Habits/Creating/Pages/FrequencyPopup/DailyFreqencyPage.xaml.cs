/*
 * Lets the user pick days of the week from the DayOfWeekRenderer children of DaysHolder, and
 * converts that selection to and from one integer through HabitUtil. SelectedDays keeps no value
 * of its own: each read rebuilds it from the renderers, and each write pushes it back onto them.
 * The renderer selection handler re-raises OnDayWeekSelectionChanged from this view.
 */
using System;
using QuoteTest.Scripts.Models.Habits;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Habits.Creating.Pages.FrequencyPopup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DailyFreqencyPage : ContentView
    {
        public event EventHandler OnDayWeekSelectionChanged;

        public int SelectedDays
        {
            get
            {
                // Starts at 0, so when no renderer is selected the result is 0.
                var selectedDays = 0;

                var children = DaysHolder.Children;
                for (var index = 0; index < children.Count; index++)
                {
                    // Children that are not DayOfWeekRenderer are skipped.
                    if (DaysHolder.Children[index] is QuoteTest.Components.Popups.Habits.Creating.Renderers.DayOfWeekRenderer renderer
                        && renderer.IsSelected)
                    {
                        selectedDays = HabitUtil.ApplyDayOfWeek(selectedDays, renderer.DayOfWeek);
                    }
                }

                return selectedDays;
            }
            set
            {
                var children = this.DaysHolder.Children;
                for (var index = 0; index < children.Count; index++)
                {
                    if (DaysHolder.Children[index] is QuoteTest.Components.Popups.Habits.Creating.Renderers.DayOfWeekRenderer renderer)
                    {
                        // Every renderer is assigned, so days not active in value are cleared
                        // rather than left as they were.
                        renderer.IsSelected = HabitUtil.IsActiveOnDay(value, renderer.DayOfWeek);
                    }
                }
            }
        }

        /// <summary>
        /// Binary literal with the seven low bits set; it is a public field, not a property.
        /// </summary>
        public int EnabledAllDays = 0b01111111;

        public DailyFreqencyPage()
        {
            InitializeComponent();
        }

        void DayOfWeekRenderer_OnSelectedChanged(object sender, EventArgs e)
        {
            // Passes this view as sender instead of the renderer, so listeners read the new state
            // through SelectedDays rather than from the sender.
            this.OnDayWeekSelectionChanged?.Invoke(this, e);
        }
    }
}
