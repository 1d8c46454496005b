/*
 * Charts the user's top core values for a chosen period, or shows a locked premium prompt to users
 * without premium. Refresh loads the period's data, drops values without a positive total score,
 * sorts the rest by total score descending and builds up to five bar rows scaled against the
 * highest. Tapping a period tab sets SelectedPeriod and calls Refresh again. Tapping the expander
 * re-syncs the tab highlight, swaps the icon and raises OnExpanded.
 */
using System;
using System.Linq;
using QuoteTest.Components.Popups.Discipline;
using QuoteTest.Components.Stats.CoreValues;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Stats
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TopCoreValuesChartView : ContentView, IRefreshableRenderer
    {
        /// <summary>
        /// Raised from OnTapped with the expander's IsExpanded value at tap time.
        /// </summary>
        public event EventHandler<bool> OnExpanded; 

        public DisciplinePeriod SelectedPeriod { get; set; } = DisciplinePeriod.Month;

        public TopCoreValuesChartView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Because this is async void, callers such as the tab handler cannot await it and carry on
        /// while the bars are still loading.
        /// </summary>
        public async void Refresh()
        {
            if (!UserModel.Instance.FeatureStatus.premium)
            {
                LockedChartView.IsVisible = true;
                LockedChartView.LoadView();
                if (LockedChartView.Content is LockedChartView lockedChartView)
                {
                    lockedChartView.Reason = Scripts.Payments.GoPremiumReason.TopCoreValuesChart;
                    lockedChartView.SetImage("top_core_values_locked.png");
                    lockedChartView.SetFormattedString("Find which Core Values\nare really **important** to you.");
                }

                // Returns before tabs or bars are touched, so the grid keeps whatever it held
                // before.
                return;
            }

            LockedChartView.IsVisible = false;
            LockedChartView.InputTransparent = true;
            DeselectAllTabs();
            Select(SelectedPeriod);
            PeriodLabel.Text = StatsUtil.GetStatPeriodTitle(SelectedPeriod);
            var list = (await CoreValueDataProvider.GetDataForPeriod(SelectedPeriod)).Values.ToList();

            // Values with a zero or negative total get no bar; if none remain, the grid is left
            // empty.
            list.RemoveAll(c => c.TotalScore <= 0);
            list.Sort(CoreValueData.CompareByTotalScoreDesc);

            BarHolders.Children.Clear();
            BarHolders.RowDefinitions.Clear();
            
            for (var i = 0; i < list.Count && i < 5; i++)
            {
                var barRenderer = new CoreValueBarRenderer();
                if (i == 0)
                {
                    // The leading value always gets the full 0.72.
                    barRenderer.MaximumProgress = 0.72f;
                }
                else
                {
                    // Example: leader 50, this one 25 gives 0.72 × 0.9 × 0.5 = 0.324. The 0.9
                    // factor keeps even a tied value below the leader, and the 0.12 floor keeps
                    // tiny scores visible.
                    barRenderer.MaximumProgress = Math.Max(0.72f * 0.9f * (float) list[i].TotalScore / (float) list[0].TotalScore,
                        0.12f);
                }

                barRenderer.BindingContext = list[i];

                // Rows are rebuilt after the clear above, so row i matches bar i.
                BarHolders.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
                Grid.SetRow(barRenderer, i);
                BarHolders.Children.Add(barRenderer);
            }
        }

        private void OnTapped(object sender, EventArgs e)
        {
            DeselectAllTabs();
            Select(SelectedPeriod);
            ExpandIcon.Glyph = Expander.IsExpanded ? "\uF615" : "\uF616";
            OnExpanded?.Invoke(this, Expander.IsExpanded);
        }

        private Layout<View> GetPeriodTabsHolder()
        {
            // Null when the expander has no content or no layout named "TabHolders"; both tab
            // helpers then do nothing.
            return Expander.Content?.FindByName<Layout<View>>("TabHolders");
        }

        private void DeselectAllTabs()
        {
            var tabsHolder = GetPeriodTabsHolder();
            if (tabsHolder == null)
            {
                return;
            }

            foreach (var child in tabsHolder.Children)
            {
                if (child is StatPeriodTabRenderer tab)
                {
                    tab.Deselect();
                }
            }
        }

        private void Select(DisciplinePeriod disciplinePeriod)
        {
            var tabsHolder = GetPeriodTabsHolder();
            if (tabsHolder == null)
            {
                return;
            }

            foreach (var child in tabsHolder.Children)
            {
                if (child is StatPeriodTabRenderer tab && tab.Period == disciplinePeriod)
                {
                    tab.Select();
                }
            }
        }

        private void StatPeriodTabRenderer_OnTapped(object sender, StatPeriodTabRenderer e)
        {
            // Tapping the already-selected period does nothing, so no reload happens.
            if (SelectedPeriod != e.Period)
            {
                SelectedPeriod = e.Period;
                Refresh();
            }
        }
    }
}
