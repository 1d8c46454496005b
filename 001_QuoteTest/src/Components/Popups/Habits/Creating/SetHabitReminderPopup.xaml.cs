/*
 * Shows a modal popup for editing a habit's reminders and the motivation message sent with them.
 * The constructor sets the switch on when reminders already exist and shows the settings to match,
 * then builds one renderer per reminder time. Adding a reminder changes the habit's list right
 * away and rebuilds every renderer. Apply either keeps the trimmed message or clears the reminders
 * and the message, then runs the callback and closes the popup.
 */
using QuoteTest.Components.Popups.Habits.Creating.Renderers;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ListExtensions = QuoteTest.Scripts.Utilities.Extensions.ListExtensions;
namespace QuoteTest.Components.Popups.Habits.Creating
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetHabitReminderPopup : RPopup
    {
        private HabitWrapper habit;

        private Action callback;

        public SetHabitReminderPopup(HabitWrapper habitWrapper, Action callback)
        {
            InitializeComponent();
            this.habit = habitWrapper;
            this.callback = callback;

            // The switch starts on only when the habit already has at least one reminder.
            ReminderSwitch.IsToggled = !habitWrapper.Reminders.IsNullOrEmpty();
            ReminderSettingsHolder.IsVisible = ReminderSwitch.IsToggled;

            this.InitializeReminders(habitWrapper);
        }

        public static new Task Show(HabitWrapper habitWrapper, Action callback)
        {
            var popup = new SetHabitReminderPopup(habitWrapper, callback);
            return PopupManager.PushModalAsync(popup, true);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Children are laid out at the fixed design width ViewUtility.MadeForWidth, with the
            // height divided by the scale. MainHolder is then scaled by the same factor, so the
            // design-width layout fills the real width.
            double scale = ViewUtility.CalculateScaleForWidth(width);

            if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the safe-area insets move the origin down and shrink the height, which
                // keeps content clear of the top and bottom insets.
                var safeArea = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
                y += safeArea.Top;
                height -= safeArea.Bottom + safeArea.Top;
            }

            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
            MainHolder.Scale = scale;
        }

        private void ReminderSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            ReminderSettingsHolder.IsVisible = ReminderSwitch.IsToggled;
        }

        private void OnApplyClicked(object sender, EventArgs e)
        {
            if (this.ReminderSwitch.IsToggled)
            {
                this.habit.ReminderMessage = this.MotivationMessage.Text?.Trim();
            }
            else
            {
                // Reminders can be null here, hence the null-conditional Clear.
                this.habit.Reminders?.Clear();
                this.habit.ReminderMessage = null;
            }

            this.callback?.Invoke();
            this.Close(true);
        }

        private void InitializeReminders(HabitWrapper habitWrapper)
        {
            // Old renderers are removed first, so a rebuild never shows the same reminder twice.
            this.RemindersHolder.Children.Clear();

            if (habitWrapper.Reminders.IsNullOrEmpty())
            {
                return;
            }

            for (int i = 0; i < habitWrapper.Reminders.Count; i++)
            {
                ReminderTimeWrapper reminderTimeWrapper = habitWrapper.Reminders[i];

                var habitReminderRenderer = new HabitReminderRenderer
                {
                    BindingContext = new ReminderInfo
                    {
                        Owner = habitWrapper,
                        ReminderTimeWrapper = reminderTimeWrapper,
                    }
                };
                this.RemindersHolder.Children.Add(habitReminderRenderer);
            }
        }

        private async void OnAddReminderTapped(object sender, EventArgs e)
        {
            if (ListExtensions.IsNullOrEmpty(this.habit.Reminders))
            {
                // The first reminder is free for every user and defaults to 12:00.
                this.habit.Reminders.Add(new ReminderTimeWrapper(TimeSpan.FromHours(12)));
            }
            else
            {
                if (UserModel.Instance.FeatureStatus.premium)
                {
                    // A new reminder copies the time of the last one and moves it one hour later,
                    // but never past hour 22. For example, 21:30 becomes 22:30, while 22:00 and
                    // 23:00 are copied unchanged.
                    var reminderTimeWrapper = new ReminderTimeWrapper(this.habit.Reminders[habit.Reminders.Count - 1].ToTimeSpan());
                    if (reminderTimeWrapper.Hours < 22)
                    {
                        reminderTimeWrapper.Hours++;
                    }

                    this.habit.Reminders.Add(reminderTimeWrapper);
                }
                else
                {
                    // A user without premium who already has a reminder gets the payment popup
                    // instead, and nothing is added.
                    await PaymentConversionPopup.ShowWithTrialPriority(GoPremiumReason.MultipleHabitReminders);
                    return;
                }
            }

            this.InitializeReminders(this.habit);
        }
    }
}
