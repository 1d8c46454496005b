/*
 * Draws one selectable period tab and maps discipline periods to display titles. The tab keeps no
 * selected flag: Select and Deselect copy the chosen pair of bindable colors onto the frame and
 * label at call time, so a color changed later shows only after the next Select or Deselect call.
 * A tap raises Tapped with the tab itself as the argument, which leaves a parent to deselect the
 * other tabs.
 */
using System;
using QuoteTest.Components.Popups.Discipline;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Stats
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StatPeriodTabRenderer : ContentView
	{
		/// <summary>
		/// This is a plain property, not a bindable one; the tab only stores it for the code that
		/// handles Tapped.
		/// </summary>
		public DisciplinePeriod Period { get; set; }
		public string Text { get { return MainLabel.Text; } set { MainLabel.Text = value; } }

		public event EventHandler<StatPeriodTabRenderer> Tapped;

		public StatPeriodTabRenderer ()
		{
			InitializeComponent ();
		}

		public void Select()
		{
			MainFrame.BackgroundColor = SelectedBackgroundColor;
			MainLabel.TextColor = SelectedLabelColor;
		}

		public void Deselect()
		{
			MainFrame.BackgroundColor = NormalBackgroundColor;
			MainLabel.TextColor = NormalLabelColor;
		}

		void OnTapped(object sender, EventArgs e)
		{
			// The gesture's sender is forwarded as the sender, and this tab is passed as the
			// argument, so handlers read Period from the second parameter.
			Tapped?.Invoke(sender, this);
		}

		/// <summary>
		/// No default value is supplied, so the color stays at the type default until it is set,
		/// for example in XAML.
		/// </summary>
		public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create("SelectedBackgroundColor", typeof(Color), typeof(StatPeriodTabRenderer));
		public Color SelectedBackgroundColor 
		{
			get { return (Color)GetValue(SelectedBackgroundColorProperty); }
			set { SetValue(SelectedBackgroundColorProperty, value); }
		}

		public static readonly BindableProperty NormalBackgroundColorProperty = BindableProperty.Create("NormalBackgroundColor", typeof(Color), typeof(StatPeriodTabRenderer));
		public Color NormalBackgroundColor
		{
			get { return (Color)GetValue(NormalBackgroundColorProperty); }
			set { SetValue(NormalBackgroundColorProperty, value); }
		}

		public static readonly BindableProperty SelectedLabelColorProperty = BindableProperty.Create("SelectedLabelColor", typeof(Color), typeof(StatPeriodTabRenderer));
		public Color SelectedLabelColor
		{
			get { return (Color)GetValue(SelectedLabelColorProperty); }
			set { SetValue(SelectedLabelColorProperty, value); }
		}

		public static readonly BindableProperty NormalLabelColorProperty = BindableProperty.Create("NormalLabelColor", typeof(Color), typeof(StatPeriodTabRenderer));
		public Color NormalLabelColor
		{
			get { return (Color)GetValue(NormalLabelColorProperty); }
			set { SetValue(NormalLabelColorProperty, value); }
		}
	}

	public static class StatsUtil 
	{
		public static string GetStatPeriodTitle(this DisciplinePeriod disciplinePeriod)
		{
			switch (disciplinePeriod)
			{
				case DisciplinePeriod.Week:
					return "Last 7 Days";
				case DisciplinePeriod.TwoWeeks:
					return "Last 14 Days";
				case DisciplinePeriod.Month:
					return "Last 30 Days";
				case DisciplinePeriod.Year:
					return "Last 365 Days";
				case DisciplinePeriod.All:
					return "All time";
				default:
					// Any period not listed above gets an empty title.
					return string.Empty;
			}
		}
	}
}
