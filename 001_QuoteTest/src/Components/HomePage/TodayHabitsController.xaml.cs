/*
 * Home-screen section that lists the day's principles with their habits. Setting HabitsForDay
 * moves the work to the main thread, hides the view, shows either the empty view or the principle
 * grid, and fades back in over 400 ms. Grid children are recycled: existing ones are rebound, new
 * renderers are added only when the list is longer, and surplus ones are hidden rather than
 * removed, so the child count never shrinks. The other public methods let callers reach a renderer
 * by index, fade all children but one, re-enable them, or get the first habit view.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Components.Habits;
using QuoteTest.Components.Habits.Data;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.HomePage
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TodayHabitsController : ContentView
	{
		public List<PrinciplesForDayInfo> HabitsForDay
		{
			// Write-only and fire-and-forget: the returned task is not awaited, so the setter
			// returns before the view has changed.
			set => Device.InvokeOnMainThreadAsync(() => UpdateView(value));
		}

		public TodayHabitsController()
		{
			InitializeComponent();

			if (!TutorialModel.Instance.IsCompleted(TutorialStepType.CompleteHabit))
			{
				PrincipleHomeButton.IsVisible = false;
			}
		}

		private async void UpdateView(List<PrinciplesForDayInfo> habitsForDays)
		{
			// Starting at zero opacity lets the rebuilt content appear through the fade instead of
			// popping in.
			Opacity = 0;
			if (habitsForDays.IsNullOrEmpty())
			{
				EmptyView.IsVisible = true;
				PrincipleHolder.IsVisible = false;
			}
			else
			{
				EmptyView.IsVisible = false;
				PrincipleHolder.IsVisible = true;
				UpdatePrincipels(habitsForDays);
			}

			UpdatePrincipleButton();
			
			await this.FadeTo(1, 400, Easing.SinInOut);
		}

		private void UpdatePrincipleButton()
		{
			PrincipleHomeButton.IsVisible = HabitVisualSettings.Instance.ShowPrincipleButton && TutorialModel.Instance.IsCompleted(TutorialStepType.CompleteHabit);
		}

		public void OnlyRefresh()
		{
			// Hidden children are leftovers from an earlier, longer list, so only visible
			// renderers are refreshed.
			for (var i = 0; i < PrincipleHolder.Children.Count; i++)
			{
				object o = PrincipleHolder.Children[i];
				if (o is PrincipleHomeScreenRenderer principleHomeScreen
				    && principleHomeScreen.IsVisible)
				{
					principleHomeScreen.OnlyRefresh();
				}
			}
		}

		private void UpdatePrincipels(List<PrinciplesForDayInfo> habitsForDay)
		{
			for (var i = 0; i < habitsForDay.Count; i++)
			{
				PrinciplesForDayInfo principleWithHabits = habitsForDay[i];
				// Example: with 5 children and 3 items, children 0–2 are rebound and 3–4 hidden;
				// with 7 items, 0–4 are rebound and rows 5 and 6 are created.
				if (i < PrincipleHolder.Children.Count)
				{
					View recycle = PrincipleHolder.Children[i];
					recycle.BindingContext = principleWithHabits;
					recycle.IsVisible = true;
				}
				else
				{
					var principleHomeScreen = new PrincipleHomeScreenRenderer();
					principleHomeScreen.Margin = new Thickness(16, 8, 16, 8);
					
					// Each new renderer gets its own auto-height row at index i.
					PrincipleHolder.RowDefinitions.Add(new RowDefinition
					{
						Height = GridLength.Auto
					});
					
					Grid.SetRow(principleHomeScreen, i);

					principleHomeScreen.BindingContext = principleWithHabits;

					PrincipleHolder.Children.Add(principleHomeScreen);
				}
			}

			for (int i = habitsForDay.Count; i < PrincipleHolder.Children.Count; i++)
			{
				PrincipleHolder.Children[i].IsVisible = false;
			}
		}

		public PrincipleHomeScreenRenderer GetPrincipleRenderer(int index)
		{
			// Null for an out-of-range index or a non-renderer child; a returned renderer may
			// still be hidden.
			if (index < 0 || index >= PrincipleHolder.Children.Count)
			{
				return null;
			}

			var child = PrincipleHolder.Children[index];

			if (child is PrincipleHomeScreenRenderer principleRenderer)
			{
				return principleRenderer;
			}

			return null;
		}

		public void FadeAllExcept(View exclude = null)
		{
			foreach (View child in PrincipleHolder.Children)
			{
				if (child != exclude)
				{
					// Disabled so the faded children take no taps; the fades are not awaited. With
					// no argument, every child fades.
					child.IsEnabled = false;
					child.FadeTo(0, 400);
				}
			}
		}

		public void EnableAll()
		{
			foreach (View child in PrincipleHolder.Children)
			{
				child.IsEnabled = true;
				child.FadeTo(1, 400);
			}
		}

		public HabitView GetFirstHabitInView()
		{
			if (PrincipleHolder.Children.Count > 0)
			{
				// Only the first row is checked, and null is returned when it is hidden because
				// the day's list became empty.
				if (PrincipleHolder.Children[0] is PrincipleHomeScreenRenderer principleRenderer
				    && principleRenderer.IsVisible)
				{
					return principleRenderer.GetFirstHabitView();
				}
			}

			return null;
		}

		private async void OnAddPrincipleTapped(object sender, EventArgs e)
		{
			await AddPrinciplePopup.AddPrincipleWithChoosingList(true, PrinciplesModel.Instance.AllMyPrincipleList);
		}
	}
}
