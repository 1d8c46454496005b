/*
 * Highlights the reminder settings on the profile page as a tutorial step. It finds the view by
 * name, waits until layout has given it a height, scrolls the page's scroll view until that view
 * is at the top, and then shows the overlay with a tooltip above it, with Complete as the
 * callback.
 */
using QuoteTest.Components.Popups;
using QuoteTest.Components.Tutorial;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Models.TutorialStep
{
    /// <summary>
    /// Scrolls the profile page to the reminder settings and points at them, once they have been
    /// laid out.
    /// </summary>
    public class ShowRemindersInSettingsTutorial : BaseTutorialStep
    {
        private readonly UserProfilePage userProfilePage;

        public ShowRemindersInSettingsTutorial(UserProfilePage userProfilePage) : base(TutorialStepType.ShowRemindersInSettings)
        {
            this.userProfilePage = userProfilePage;
        }

        protected override async void TutorialBodyAsync()
        {
            var target = userProfilePage.FindByName<View>("ReminderSettings");
            await WaitUntilTrue(() => target.Height > 0, 100);
            // The wait can outlast the step, so a disposed step stops here before it scrolls or
            // highlights anything.
            if (IsDisposed)
            {
                return;
            }

            // The scroll is awaited before the screen frame is read, so the highlight lands on the
            // view's scrolled position.
            await userProfilePage.FindByName<ScrollView>("scrollView").ScrollToAsync(target, ScrollToPosition.Start, true);
            await TutorialOverlay.ShowHighlight(target.GetScreenFrame(),
                new TooltipData(target, TooltipPosition.Top, "Choose when and how often your quotes remind you.", "Reminders"),
                Complete);
        }
    }
}
