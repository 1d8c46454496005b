/*
 * Renders one day cell of a habit calendar from the DayViewModel bound to it. When the binding
 * context changes, the cell shows the day number and hides itself for days outside the shown
 * month. Otherwise it colours a two-stop gradient and chooses between the day number and a glyph
 * icon. The current date is handled first. Other dates are coloured only if the habit is eligible
 * that day and the day is not after the current date; they then go to the daily, weekly or monthly
 * rule. The icon is created on first need, added to GridContainer once, and reused for later
 * bindings.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Habits.Calendar.ViewModels;
using QuoteTest.Scripts.Utilities.Extensions;
using System;
using QuoteTest.Components.Utilities.Image;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Habits.Calendar
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DayView : ContentView
	{
		/// <summary>
		/// Stays null until something first reads the IconFontImage property; code that only hides
		/// the icon checks for null instead, so it does not create one.
		/// </summary>
		IconFontImage _iconFontImage = null;

		const double NotInThisMonthOpacity = 0.3;

		/// <summary>
		/// Reading this property creates the icon and adds it to the grid on first access, so even
		/// hiding it through here puts an icon in the cell.
		/// </summary>
		IconFontImage IconFontImage
		{
			get
			{
				InitFontImageIfNeeded();

				return _iconFontImage;
			}
		}

		public DayView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Builds a centred 20 by 20 icon coloured from the DefaultBackgroundColor resource. It is
		/// input-transparent, so taps reach the cell beneath. Runs only once per view, because
		/// later calls find the field already set.
		/// </summary>
		void InitFontImageIfNeeded()
		{
			if(_iconFontImage == null)
			{
				_iconFontImage = new IconFontImage();
				_iconFontImage.SetDynamicResource(IconFontImage.IconColorProperty, "DefaultBackgroundColor");
				_iconFontImage.InputTransparent = true;
				_iconFontImage.WidthRequest = 20;
				_iconFontImage.HorizontalOptions = LayoutOptions.Center;
				_iconFontImage.VerticalOptions = LayoutOptions.Center;
				_iconFontImage.HeightRequest = 20;
				GridContainer.Children.Add(_iconFontImage);
			}
		}

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();

			// Any other binding context leaves the cell's text, visibility and colours as they
			// were.
			if (this.BindingContext is DayViewModel)
			{
				var dayViewModel = (DayViewModel)this.BindingContext;

				TextDay.Text = dayViewModel.DateTime.Day.ToString();

				// Days outside the month are hidden before any colouring, so their gradient and
				// icon keep whatever an earlier binding set.
				if(!dayViewModel.IsInThisMonth)
				{
					this.IsVisible = false;
					return;
				}

				this.IsVisible = true;

				UpdateStatus(dayViewModel);
			}
		}

		void UpdateStatus(DayViewModel dayViewModel)
		{
			// The current date always starts with the primary colour. The end stop becomes the
			// variant colour when the habit is over-achieved, giving a two-tone fade.
			if(dayViewModel.DateTime == dayViewModel.HabitWrapper.CurrentDate)
			{
				StartColor.SetDynamicResource(GradientStop.ColorProperty, "ReflectPrimaryColor");
				TextDay.SetDynamicResource(Label.TextColorProperty, "DefaultBackgroundColor");
				EndColor.SetDynamicResource(GradientStop.ColorProperty, dayViewModel.HabitWrapper.IsOverAchieved() ? "ReflectPrimaryVariant" : "ReflectPrimaryColor");

				// Completion alone does not show the icon: at least one check-in dated on the
				// current date is also needed, otherwise the number stays visible.
				var checkinsForToday = dayViewModel.HabitWrapper.Checkins.FindAll((h) => h.Date == dayViewModel.HabitWrapper.CurrentDate);
				if (dayViewModel.HabitWrapper.IsCompletedForToday() && !checkinsForToday.IsNullOrEmpty())
				{
					TextDay.IsVisible = false;
					InitFontImageIfNeeded();
					IconFontImage.IsVisible = true;
					IconFontImage.Glyph = "\uF12C";
				}
				else
				{
					TextDay.IsVisible = true;
					IconFontImage.IsVisible = false;
				}
			}
			else
			{
				TextDay.SetDynamicResource(Label.TextColorProperty, "DefaultTextColor");

				// Future days and days the habit does not apply to get the blank state. A habit
				// with none of the three period flags is left untouched, so it keeps earlier
				// colours.
				if (dayViewModel.HabitWrapper.IsEligibleForDay(dayViewModel.DateTime) && dayViewModel.HabitWrapper.CurrentDate >= dayViewModel.DateTime)
				{
					if (dayViewModel.HabitWrapper.IsDaily)
					{
						UpdateStatusForDays(dayViewModel);
					}
					else if (dayViewModel.HabitWrapper.IsWeekly)
					{
						UpdateStatusForWeeks(dayViewModel);
					}
					else if (dayViewModel.HabitWrapper.IsMonthly)
					{
						UpdateStatusForMonths(dayViewModel);
					}
				}
				else
				{
					SetNoHabitData();
				}
			}
		}

		/// <summary>
		/// Clears both gradient stops and shows the plain number. The text colour set by the caller
		/// stays as it is.
		/// </summary>
		void SetNoHabitData()
		{
			StartColor.Color = Color.Transparent;
			EndColor.Color = Color.Transparent;

			if (_iconFontImage != null)
			{
				_iconFontImage.IsVisible = false;
			}

			TextDay.IsVisible = true;
		}

		/// <summary>
		/// Daily habits always show an icon instead of the number. Over-achievement is checked
		/// before plain completion, so a day that is both gets the primary-to-variant fade rather
		/// than a solid variant fill. Missed days get the tertiary colour and a different glyph.
		/// </summary>
		void UpdateStatusForDays(DayViewModel dayViewModel)
		{
			TextDay.IsVisible = false;
			IconFontImage.IsVisible = true;

			var score = dayViewModel.HabitWrapper.GetScoreForDay(dayViewModel.DateTime);
			if (score.IsOverAchievedForToday())
			{
				StartColor.SetDynamicResource(GradientStop.ColorProperty, "ReflectPrimaryColor");
				EndColor.SetDynamicResource(GradientStop.ColorProperty, "ReflectPrimaryVariant");
				IconFontImage.Glyph = "\uF12C";
			}
			else if (score.IsCompletedForTheDay())
			{
				StartColor.SetDynamicResource(GradientStop.ColorProperty, "ReflectPrimaryVariant");
				EndColor.SetDynamicResource(GradientStop.ColorProperty, "ReflectPrimaryVariant");
				IconFontImage.Glyph = "\uF12C";
			}
			else
			{
				StartColor.SetDynamicResource(GradientStop.ColorProperty, "ReflectTertiaryColor");
				EndColor.SetDynamicResource(GradientStop.ColorProperty, "ReflectTertiaryColor");
				IconFontImage.Glyph = "\uF156";
			}
		}

		/// <summary>
		/// A day with its own completing check-ins gets the icon. Otherwise a day in the current
		/// week stays blank, because that week is still open. Days in earlier weeks show the number
		/// over a gradient judged by the whole week's score.
		/// </summary>
		void UpdateStatusForWeeks(DayViewModel dayViewModel)
		{
			var score = dayViewModel.HabitWrapper.GetScoreForDay(dayViewModel.DateTime);
			if (score.IsCompletedForTheDay() && score.CheckinsOnDate > 0)
			{
				StartColor.SetDynamicResource(GradientStop.ColorProperty, score.IsOverAchievedForToday() ? "ReflectPrimaryColor" : "ReflectPrimaryVariant");
				EndColor.SetDynamicResource(GradientStop.ColorProperty, "ReflectPrimaryVariant");
				TextDay.IsVisible = false;
				IconFontImage.IsVisible = true;
				IconFontImage.Glyph = "\uF12C";
				InitFontImageIfNeeded();
			}
			else
			{
				if(TimeUtil.DatesAreInTheSameWeek(dayViewModel.DateTime, dayViewModel.HabitWrapper.CurrentDate))
				{
					SetNoHabitData();
					return;
				}

				if (_iconFontImage != null)
				{
					_iconFontImage.IsVisible = false;
				}

				TextDay.IsVisible = true;

				score = dayViewModel.HabitWrapper.GetScoreForWeek(dayViewModel.DateTime);
				// Example: a week score of 3 against a maximum of 3 gives a solid variant fill, 4
				// of 3 adds the primary start colour, and 2 of 3 gives tertiary.
				if (score.Score >= score.MaxScore)
				{
					StartColor.SetDynamicResource(GradientStop.ColorProperty, (score.Score > score.MaxScore) ? "ReflectPrimaryColor" : "ReflectPrimaryVariant");
					EndColor.SetDynamicResource(GradientStop.ColorProperty, "ReflectPrimaryVariant");
					TextDay.SetDynamicResource(Label.TextColorProperty, "DefaultBackgroundColor");
				}
				else
				{
					StartColor.SetDynamicResource(GradientStop.ColorProperty, "ReflectTertiaryColor");
					EndColor.SetDynamicResource(GradientStop.ColorProperty, "ReflectTertiaryColor");
					TextDay.SetDynamicResource(Label.TextColorProperty, "DefaultBackgroundColor");
				}
			}
		}

		/// <summary>
		/// Follows the weekly rule, but uses month scores and same-month tests.
		/// </summary>
		void UpdateStatusForMonths(DayViewModel dayViewModel)
		{
			var score = dayViewModel.HabitWrapper.GetScoreForDay(dayViewModel.DateTime);
			if (score.IsCompletedForTheDay() && score.CheckinsOnDate > 0)
			{
				StartColor.SetDynamicResource(GradientStop.ColorProperty, (score.Score > score.MaxScore) ? "ReflectPrimaryColor" : "ReflectPrimaryVariant");
				EndColor.SetDynamicResource(GradientStop.ColorProperty, "ReflectPrimaryVariant");
				TextDay.IsVisible = false;
				IconFontImage.IsVisible = true;
				IconFontImage.Glyph = "\uF12C";
				InitFontImageIfNeeded();
			}
			else
			{
				// Unlike the weekly rule, the blank state here also requires the day to be
				// incomplete. A completed day without check-ins in the current month falls through
				// to the month score.
				if(!score.IsCompletedForTheDay() && TimeUtil.DatesAreInSameMonth(dayViewModel.DateTime, dayViewModel.HabitWrapper.CurrentDate))
				{
					SetNoHabitData();
					return;
				}

				if (_iconFontImage != null)
				{
					_iconFontImage.IsVisible = false;
				}

				TextDay.IsVisible = true;

				score = dayViewModel.HabitWrapper.GetScoreForMonth(dayViewModel.DateTime);

				if (score.Score >= score.MaxScore)
				{
					StartColor.SetDynamicResource(GradientStop.ColorProperty, (score.Score > score.MaxScore) ? "ReflectPrimaryColor" : "ReflectPrimaryVariant");
					EndColor.SetDynamicResource(GradientStop.ColorProperty, "ReflectPrimaryVariant");
					TextDay.SetDynamicResource(Label.TextColorProperty, "DefaultBackgroundColor");
				}
				else
				{
					StartColor.SetDynamicResource(GradientStop.ColorProperty, "ReflectTertiaryColor");
					EndColor.SetDynamicResource(GradientStop.ColorProperty, "ReflectTertiaryColor");
					TextDay.SetDynamicResource(Label.TextColorProperty, "DefaultBackgroundColor");
				}
			}
		}
	}
}
