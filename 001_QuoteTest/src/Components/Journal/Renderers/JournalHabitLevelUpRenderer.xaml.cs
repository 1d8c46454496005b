/*
 * Fills in a journal entry for a habit level milestone whenever its binding context becomes a
 * HabitLevelUpMilestoneWrapper, showing the level, habit name, check-in count and optional end
 * date, and opens a preview popup for the habit on tap. ShowDate and ShowHabitName are read only
 * when the binding context changes, so they must be set before binding.
 */
using System;
using System.Globalization;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using QuoteTest.Scripts.Messages.Habits;

namespace QuoteTest.Components.Journal.Renderers
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class JournalHabitLevelUpRenderer : ContentView
	{
        public bool ShowDate { get; set; }

        public bool ShowHabitName { get; set; } = true;

        public JournalHabitLevelUpRenderer()
		{
			InitializeComponent ();
		}

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context, including null, leaves the labels unchanged.
            var habitMilestone = BindingContext as HabitLevelUpMilestoneWrapper;

            if (habitMilestone != null)
            {
                UpdateView(habitMilestone);
            }
        }

        private void UpdateView(HabitLevelUpMilestoneWrapper milestoneWrapper)
        {
            LevelText.Text = milestoneWrapper.Level.ToString();

            // Progress is fixed at 1, a full bar, for every milestone.
            ProgressBar.Progress = 1;

            HabitName.Text = milestoneWrapper.owner.Name;
            HabitName.IsVisible = ShowHabitName;

            int totalCheckins = milestoneWrapper.GetTotalCheckins();

            // Counts of 1 or less, zero included, get the singular "time".
            if (totalCheckins > 1)
            {
                TimeNeededLabel.Text = $"You completed this habit {totalCheckins} times while acquiring this level";
            }
            else
            {
                TimeNeededLabel.Text = $"You completed this habit {totalCheckins} time while acquiring this level";
            }

            DateLabel.IsVisible = ShowDate;

            if(ShowDate)
            {
                // Invariant culture keeps English month abbreviations, e.g. "Jan 05.", whatever
                // the device locale.
                DateLabel.Text = milestoneWrapper.EndDate.ToString("MMM dd.", CultureInfo.InvariantCulture);
            }
        }

        private async void OnTapped(object sender, EventArgs e)
        {
            var wrapper = BindingContext as HabitLevelUpMilestoneWrapper;

            if(wrapper != null)
            {
                await Components.Popups.Habits.HabitPreviewPopup.Show(wrapper.owner, Components.Popups.Principles.PreviewPopup.NoteStatus.Default, null);
            }
        }
    }
}
