/*
 * Shows a habit's history tab: its creation date, a calendar, a main habit renderer and a list of
 * level-up milestones. A new binding context fills the view, and a habit update refreshes only the
 * main renderer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using QuoteTest.Components.Habits.Calendar;
using QuoteTest.Components.Popups.Habits.Preview.Tabs.Renderers;
using QuoteTest.Scripts.Messages.Habits;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Habits.Preview.Tabs {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HabitHistoryTab : ContentView, IHabitPopupTab {
		public HabitHistoryTab() {
			InitializeComponent();
		}

		/// <summary>
		/// The calendar, the date label and the milestone list are not refreshed here.
		/// </summary>
		public void OnHabitUpdated() {
			this.MainHabitRenderer?.Refresh();
		}

		protected override void OnBindingContextChanged() {
			base.OnBindingContextChanged();

			// Binding contexts of any other type are ignored, so the view keeps its previous
			// content.
			if (this.BindingContext is HabitPreviewBindingContext context) {
				this.UpdateView(context.HabitWrapper);
			}
		}

		private void UpdateView(HabitWrapper habitWrapper) {
			this.CreatedDateLabel.Text = "Created: " + habitWrapper.Created.ToString("dd MMM yyyy", CultureInfo.InvariantCulture);
			
			this.HabitCalendar.HabitWrapper = habitWrapper;
			this.MainHabitRenderer.BindingContext = habitWrapper;

			// The milestone list is built only while the holder is empty, so later calls keep the
			// existing entries.
			if (this.HistoryHolder.Children.Count == 0) {
				var levelUpMilestones = habitWrapper.GetLevelUpMilestones();
				// Milestones are ordered with the journal's created-time comparer before their
				// renderers are made.
				levelUpMilestones.Sort(QuoteTest.Scripts.Models.Journal.JournalModel.CompareJournalEntryByCreatedTime);
				var renderers = new List<Journal.Renderers.JournalHabitLevelUpRenderer>();
				foreach (var milestoneWrapper in levelUpMilestones) {
					var renderer = new Journal.Renderers.JournalHabitLevelUpRenderer {
						ShowDate = true,
						ShowHabitName = false,
						BindingContext = milestoneWrapper
					};
					renderers.Add(renderer);
				}
				this.HistoryHolder.Children.AddVertical(renderers);
			}
		}
	}
}
