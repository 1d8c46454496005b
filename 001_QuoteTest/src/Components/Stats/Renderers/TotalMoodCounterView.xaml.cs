/*
 * Summarizes a list of mood entries into an average-rank label and one counter view per MoodIcon
 * value, rebuilding the MoodsHolder children on each SetData call.
 */
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Stats.Renderers
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class TotalMoodCounterView : ContentView
	{
		public TotalMoodCounterView()
		{
			InitializeComponent();
		}

		public bool HasMoodChildren => MoodsHolder.Children.Count > 0;

		public void SetData(List<MoodEntryWrapper> moodEntryWrappers)
		{
			Dictionary<MoodIcon, int> CountByMoodRank = new Dictionary<MoodIcon, int>();

			// Seeding every enum value with zero gives each icon a counter, even when no entry has
			// that rank.
			foreach (var item in Enum.GetValues(typeof(MoodIcon)).Cast<MoodIcon>())
			{
				CountByMoodRank.Add(item, 0);
			}

			int TotalMoodRank = 0;

			foreach (var moodEntryWrapper in moodEntryWrappers)
			{
				// Each MoodRank must equal the underlying value of some MoodIcon, since only those
				// keys were seeded.
				++CountByMoodRank[(MoodIcon)moodEntryWrapper.MoodRank];
				TotalMoodRank += moodEntryWrapper.MoodRank;
			}

			if (!moodEntryWrappers.IsNullOrEmpty())
			{
				// Example: ranks 1, 2 and 2 total 5, and 5 / 3 rounds to 1.67; invariant culture
				// keeps the decimal point regardless of device locale.
				OverallAvgLabel.Text = Math.Round((double)TotalMoodRank / moodEntryWrappers.Count, 2).ToString(System.Globalization.CultureInfo.InvariantCulture);
			}
			else
			{
				OverallAvgLabel.Text = "?";
			}

			// Clearing first stops repeated SetData calls from stacking old counters.
			MoodsHolder.Children.Clear();

			List<MoodRankRendererCounter> moodRankRendererCounters = new List<MoodRankRendererCounter>();

			// Enumerating the enum in declaration order fixes the order in which counters are
			// passed on.
			foreach (var moodValue in Enum.GetValues(typeof(MoodIcon)).Cast<MoodIcon>())
			{
				MoodRankRendererCounter moodRankRendererCounter = new MoodRankRendererCounter
				{
					BindingContext = new MoodRankCounterData
					{
						MoodIcon = moodValue,
						Count = CountByMoodRank.GetValue(moodValue)
					}
				};
				moodRankRendererCounters.Add(moodRankRendererCounter);
			}

			MoodsHolder.Children.AddHorizontal(moodRankRendererCounters);
		}
	}
}
