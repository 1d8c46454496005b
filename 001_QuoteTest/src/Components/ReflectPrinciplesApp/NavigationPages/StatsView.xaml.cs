/*
 * Keeps a Xamarin.Forms statistics page in sync with shared singleton models. The constructor
 * subscribes to user-interest, principle, mood and user feature-stats events, then refreshes every
 * chart once. Each event handler refreshes only the charts tied to that model. Layout renders the
 * content at a fixed design width and scales it to fit.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Components.LifePrinciples;
using QuoteTest.Components.Stats;
using QuoteTest.Components.Stats.Charts;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.ReflectPrinciplesApp.NavigationPages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StatsView : ContentView
	{
		public StatsView()
		{
			InitializeComponent();

			// Subscribing before the first refresh means a model update that arrives during
			// initialization still reaches a handler.
			Subscribe();
			InitializeViews();
		}

		~StatsView()
		{
			Unsubscribe();
		}

		private void InitializeViews()
		{
			ChartHolder.UpdateView();

			DisciplineStatView.Refresh();
			TopCoreValues.Refresh();
			// Passing false here matches every other call to Refresh on this graph and on the
			// moods stats view.
			CoreValueTimeGraph.Refresh(false);

			InitializeOtherView();
		}

		private void InitializeOtherView()
		{
			// feelings
			MoodsAvgChartView.Refresh();
			MoodsStatsView.Refresh(false);
			CoreValueAvgMoodsDone.Refresh();
			ValuesMissedAvgMoodsDone.Refresh();

			// habits
			HabitCompletionChart.Refresh();
		}

		private void Subscribe()
		{
			UserInterestModel.Instance.OnUpdated += OnUserInterestUpdated;

			PrinciplesModel.Instance.PrincipleAdded += OnPrincipleAdded;
			PrinciplesModel.Instance.OnPrincipleDeleted += OnPrincipleDeleted;

			MoodsModel.Instance.EntriesUpdated += OnMoodsUpdated;
			MoodsModel.Instance.MoodUpdated += OnMoodsUpdated;
			
			UserModel.Instance.FeatureStatsUpdated += FeatureStatsUpdated;
		}

		/// <summary>
		/// Refreshes the title, then rebuilds all charts through InitializeViews, which refreshes
		/// the top values and time graph a second time.
		/// </summary>
		private void FeatureStatsUpdated()
		{
			PageTitle.UpdateTitle();
			
			TopCoreValues.Refresh();
			CoreValueTimeGraph.Refresh(false);
			
			InitializeViews();
		}

		/// <summary>
		/// Removes five of the six handlers that Subscribe adds; the FeatureStatsUpdated handler
		/// stays attached.
		/// </summary>
		public void Unsubscribe()
		{
			UserInterestModel.Instance.OnUpdated -= OnUserInterestUpdated;

			PrinciplesModel.Instance.PrincipleAdded -= OnPrincipleAdded;
			PrinciplesModel.Instance.OnPrincipleDeleted -= OnPrincipleDeleted;

			MoodsModel.Instance.EntriesUpdated -= OnMoodsUpdated;
			MoodsModel.Instance.MoodUpdated -= OnMoodsUpdated;
		}

		private void OnPrincipleDeleted(PrincipleWrapper principleWrapper)
		{
			ChartHolder.UpdateView();
		}

		private void OnPrincipleAdded(PrincipleWrapper principleWrapper)
		{
			ChartHolder.OnPrinciplesChanged();
		}

		private void OnUserInterestUpdated(object sender, UserInterestChangedArgs e)
		{
			ChartHolder.OnUpdatedUserInterests();
			
			CoreValueTimeGraph.Refresh(false);
			TopCoreValues.Refresh();
			CoreValueAvgMoodsDone.Refresh();
			ValuesMissedAvgMoodsDone.Refresh();
			HabitCompletionChart.Refresh();
			DisciplineStatView.Refresh();
		}

		/// <summary>
		/// Children are laid out at the design width, then MainHolder is scaled. For example, with
		/// a scale of 0.5 and a height of 800, they are laid out 1600 tall and drawn back at 800.
		/// </summary>
		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			double scale                 = ViewUtility.CalculateScaleForWidth(width);
			double scaledHeight = height / scale;
			
			base.LayoutChildren(x, y, ViewUtility.MadeForWidth, scaledHeight);

			MainHolder.Scale = scale;
		}

		/// <summary>
		/// Shared by both mood events, so adding or editing an entry refreshes only the two mood
		/// charts.
		/// </summary>
		private void OnMoodsUpdated()
		{
			MoodsAvgChartView.Refresh();
			MoodsStatsView.Refresh(false);
		}

		/// <summary>
		/// On expand, waits 300 ms and then scrolls the sender to the top without awaiting the
		/// scroll; a collapse does nothing.
		/// </summary>
		private async void TopCoreValues_OnOnExpanded(object sender, bool isExpanded)
		{
			if (isExpanded)
			{
				await Task.Delay(300);
				
				MainScrollView.ScrollToAsync(sender as View, ScrollToPosition.Start, true);
			}
		}
	}
}
