/*
 * Shows the user's archetype as a radar chart built from principles and user interests, or as a
 * locked chart when the life chart is not unlocked. The constructor styles the chart once.
 * UpdateView is called directly or by the principle and interest change handlers, and it rebuilds
 * the entries and then animates each value up from zero.
 */
using QuoteTest.Components.Utilities.Charts;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.LifePrinciples
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserArchetypeChart : ContentView
    {
        public UserArchetypeChart()
        {
            InitializeComponent();

            InitChart();
        }

        private void InitChart()
        {
            // The label's text color follows the theme resource, so it changes when that resource
            // changes.
            lifeChart.originalLabel.SetDynamicResource(Label.TextColorProperty, "ReflectPrimaryColor");

            // Sets up a pie-style radar with four rings, no radius lines and no outer points, on a
            // fixed 0 to 10 scale rather than one taken from the data.
            lifeChart.radarChartView.NumberOfCircles = 4;
            lifeChart.radarChartView.IsPieRadar = true;
            lifeChart.radarChartView.DrawPolygonInstadInnerCircles = false;
            lifeChart.radarChartView.DrawCirclePointsOnMaxRadius = false;
            lifeChart.radarChartView.MinValue = 0;
            lifeChart.radarChartView.MaxValue = 10.0;
            lifeChart.radarChartView.DrawRadiusLines = false;
            lifeChart.radarChartView.SetDynamicResource(Utilities.Charts.RadarChartView.ValueBorderColorProperty, "ReflectQuadroColor");
        }

        public void UpdateView()
        {
            UpdateChart();
        }

        void UpdateChart()
        {
            if (PrincipleUtil.IsLifeChartUnlocked())
            {
                List<ChartEntry> chartEntries = PrincipleUtil.GetChartEntriesFromPrinciples(PrinciplesModel.Instance.GetAllPrinciples());
                // The entries built from all principles pass through CreateUserInterestChart, and
                // the list it returns is the one shown.
                chartEntries = UserInterestModel.Instance.CreateUserInterestChart(chartEntries);
                lifeChart.radarChartView.Entries = chartEntries;
                lifeChart.SetUnlockedState();
                // This call is not awaited, so UpdateChart returns while the entries are still
                // animating.
                AnimateChartUpdate();
            }
            else
            {
                lifeChart.SetLocked();
            }
        }

        async Task AnimateChartUpdate()
        {
            // Each target value is stored by label and each entry is reset to zero before the
            // first refresh. Labels must be unique, because Dictionary.Add throws on a repeated
            // key.
            Dictionary<string, double> dictionaryValuesNew = new Dictionary<string, double>();
            Dictionary<string, double> dictionaryValuesOld = new Dictionary<string, double>();
            lifeChart.Entries.ForEach(c => {
                dictionaryValuesNew.Add(c.LabelText, c.Value);
                dictionaryValuesOld.Add(c.LabelText, 0);
                c.Value = 0;
                });
            lifeChart.Refresh();

            for (int i = 0; i < lifeChart.Entries.Count; i++)
            {
                Animation animation = new Animation();
                var entry = lifeChart.Entries[i];
                // d runs from 0 to 1 under SinOut easing. A target of 8 at d = 0.5 gives 0 + (8 -
                // 0) * 0.5 = 4.
                animation.Add(0, 1, new Animation(d =>
                {
                    var oldValue = dictionaryValuesOld[entry.LabelText];
                    var difference = (dictionaryValuesNew[entry.LabelText] - oldValue)* d;
                    entry.Value = oldValue + difference;
                    lifeChart.Refresh();
                },0,1));
                // Each index gets its own animation name, with a 30 ms frame rate and a 1000 ms
                // length. The 50 ms delay starts entry i about 50 * i ms after the first.
                animation.Commit(lifeChart, "LifeChartUpdate" + i, 30, 1000, Easing.SinOut, null);
                await Task.Delay(50);
            }
        }

        public void OnUpdatedUserInterests()
        {
            UpdateView();
        }

        public void OnPrinciplesChanged()
        {
            UpdateView();
        }
    }
}
