/*
 * Reminder settings view: a stepper for the number of notifications and two time pickers for the
 * start and end of the reminder window, all kept in step with the shared RemindersModel.Instance.
 * Refresh copies model values into the controls. Each change handler goes the other way: it logs
 * whether the value went up or down, writes it to the model, then copies the model value back into
 * the control. If that write-back raises the handler again, the values already match and nothing
 * happens.
 */
using System;
using QuoteTest.Components.Popups.Settings.Renderers;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities.Analytics;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReminderSettingsComponent : ContentView
    {
        private bool subsribedRefresh;

        public ReminderSettingsComponent()
        {
            InitializeComponent();
            // Refresh must follow InitializeComponent, because the XAML-named controls it sets
            // exist only after that call.
            Refresh();
        }

        public void Refresh()
        {
            UpdateNumNotifications();
            UpdateStartAtTime();
            UpdateEndAtTime();
        }

        private void UpdateNumNotifications()
        {
            // Also called after each model change, so the stepper shows the count the model
            // actually holds.
            RemindersStepper.StepperValue = RemindersModel.Instance.NumOfNotifications;
        }

        private void BtnBackClicked(object sender, EventArgs eventArgs) 
        {         
            // Closes the settings by popping the top modal page of the app's main navigation.
            Application.Current.MainPage.Navigation.PopModalAsync();
        }

        private void OnNumOfNotificationsChanged(object sender, EventArgs eventArgs)
        {
            // The stepper value is truncated to int for this check. For example, with model 3 and
            // stepper 3.0 nothing is done.
            if (RemindersModel.Instance.NumOfNotifications != (int)RemindersStepper.StepperValue)
            {
                // If the stepper jumps from 3 to 5, the model still moves by only one, to 4.
                // UpdateNumNotifications then puts the stepper back to 4.
                var increment = RemindersModel.Instance.NumOfNotifications < RemindersStepper.StepperValue;
                
                if (increment)
                {
                    UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap,
                        UserInteractionAnalyticTracking.InteractiveElement.IncreaseNumOfNotifications);
                    RemindersModel.Instance.IncrementNumNotificationsAndGet();
                    UpdateNumNotifications();
                }
                else
                {
                    UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap,
                        UserInteractionAnalyticTracking.InteractiveElement.DecreaseNumOfNotifications);
                    RemindersModel.Instance.DecrementNumNotificationsAndGet();
                    UpdateNumNotifications();
                }

                var eventProperties = new System.Collections.Generic.Dictionary<string, object>();
                // Always 1 or -1, sent as a string, whatever the size of the stepper jump.
                eventProperties.Add("diff", (increment ? 1 : -1).ToString());
                // Read after the model was changed, so this is the new count.
                eventProperties.Add("current_notification_num", RemindersModel.Instance.NumOfNotifications.ToString());
                AnalyticsTracker.SendEvent("NumNotificationsChanged", eventProperties);
            }
        }

        private void UpdateStartAtTime()
        {
            StartTimePicker.TimeSpan = RemindersModel.Instance.StartAt;
        }

        private void UpdateEndAtTime()
        {
            EndTimePicker.TimeSpan = RemindersModel.Instance.EndAt;
        }

        private void OnStartAtTimePickerChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // PropertyChanged fires for every picker property; only changes to "Time" are handled.
            if (!e.PropertyName.Equals("Time")) return;

            if (StartTimePicker.TimeSpan != RemindersModel.Instance.StartAt)
            {
                // A later time counts as an increase. For example, 08:00 to 09:30 logs
                // IncreaseNotificationStartTime. Both branches store the picker value, and differ
                // only in the interaction they log.
                if (StartTimePicker.TimeSpan > RemindersModel.Instance.StartAt)
                {
                    UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap,
                        UserInteractionAnalyticTracking.InteractiveElement.IncreaseNotificationStartTime);
                    RemindersModel.Instance.UpdateStartAtTime(StartTimePicker.TimeSpan);
                    // Sets the picker back from the model, so it shows what the model kept.
                    UpdateStartAtTime();
                }
                else
                {
                    UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap,
                        UserInteractionAnalyticTracking.InteractiveElement.DecreaseNotificationStartTime);
                    RemindersModel.Instance.UpdateStartAtTime(StartTimePicker.TimeSpan);
                    UpdateStartAtTime();
                }
            }
        }

        private void OnEndsAtTimePickerChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Same steps as the start picker, but for the model's end time.
            if (!e.PropertyName.Equals("Time")) return;

            if (EndTimePicker.TimeSpan != RemindersModel.Instance.EndAt)
            {
                // A later end time logs an increase and an earlier one logs a decrease. In both
                // cases the model gets the picker value.
                if (EndTimePicker.TimeSpan > RemindersModel.Instance.EndAt)
                {
                    UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap,
                        UserInteractionAnalyticTracking.InteractiveElement.IncreaseNotificationEndTime);
                    RemindersModel.Instance.UpdateEndAtTime(EndTimePicker.TimeSpan);
                    UpdateEndAtTime();
                }
                else
                {
                    UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap,
                        UserInteractionAnalyticTracking.InteractiveElement.DecreaseNotificationEndTime);
                    RemindersModel.Instance.UpdateEndAtTime(EndTimePicker.TimeSpan);
                    UpdateEndAtTime();
                }
            }
        }
    }
}
