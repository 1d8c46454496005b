/*
 * Shows an example habit's name-with-trigger and icon whenever a HabitWrapper is bound. On tap it
 * raises OnSelectedHabit with a deep clone, after swapping each reminder with negative Hours for
 * one built from ReflectReminderStartAt.
 */
using System;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models;
using Xamarin.Forms;

namespace QuoteTest.Components.Popups.Habits.Creating.Renderers
{
    public partial class HabitExampleRenderer : ContentView
    {
        /// <summary>
        /// Handlers receive the adjusted clone, not the bound example.
        /// </summary>
        public event EventHandler<HabitWrapper> OnSelectedHabit;

        public HabitExampleRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context leaves the view unchanged.
            if (BindingContext is HabitWrapper habitWrapper)
            {
                UpdateView(habitWrapper);
            }
        }

        private void UpdateView(HabitWrapper habitWrapper)
        {
            HabitName.Text = habitWrapper.NameWithTrigger;
            HabitIcon.Glyph = habitWrapper.Icon;
        }

        private void OnTapped(object sender, EventArgs e)
        {
            AnimationUtils.ButtonClickAnimation(this);

            // The clone keeps the replacement loop below from altering the bound example's
            // reminders.
            HabitWrapper clone = (BindingContext as HabitWrapper).DeepClone();
            
            for (var i = 0; i < clone.Reminders.Count; i++)
            {
                if (clone.Reminders[i].Hours < 0)
                {
                    clone.Reminders[i] = new ReminderTimeWrapper(RemindersModel.Instance.ReflectReminderStartAt);
                }
            }

            OnSelectedHabit?.Invoke(this, clone);
        }
    }
}
