/*
 * Edits one reminder time bound as ReminderInfo. It shows the reminder's hours and minutes in a
 * 24-hour time picker and writes picker changes back to the wrapper. When deleted, it removes
 * itself from its parent layout and removes the wrapper from the owner's reminder list.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Habits.Creating.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HabitReminderRenderer : ContentView
    {
        public HabitReminderRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            
            if (BindingContext is ReminderInfo reminderInfo)
            {
                UpdateView(reminderInfo);
            }
        }

        private void UpdateView(ReminderInfo reminderInfo)
        {
            ReminderPicker.Format = "HH:mm";
            // Seconds are always shown as zero because only hours and minutes are stored.
            ReminderPicker.Time = new TimeSpan(reminderInfo.ReminderTimeWrapper.Hours,
                reminderInfo.ReminderTimeWrapper.Minutes,
                0);
        }

        private void BtnDelete_OnOnTapped(object sender, EventArgs e)
        {
            // The view is removed even without a ReminderInfo context. The data is removed only
            // when one is bound, and a null owner or list is skipped.
            if (Parent is Layout<View> view)
            {
                view.Children.Remove(this);
            }

            if (BindingContext is ReminderInfo reminderInfo)
            {
                reminderInfo.Owner?.Reminders?.Remove(reminderInfo.ReminderTimeWrapper);
            }
        }

        private void ReminderPicker_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // PropertyChanged fires for every picker property, so only Time changes are copied
            // back.
            if (TimePicker.TimeProperty.PropertyName.Equals(e.PropertyName))
            {
                if (BindingContext is ReminderInfo reminderInfo)
                {
                    // Seconds of the picked time are dropped, as only hours and minutes are
                    // written.
                    var time = ReminderPicker.Time;
                    reminderInfo.ReminderTimeWrapper.Hours = time.Hours;
                    reminderInfo.ReminderTimeWrapper.Minutes = time.Minutes;
                }
            }
        }
    }
}
