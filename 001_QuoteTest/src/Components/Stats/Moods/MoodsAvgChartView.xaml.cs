/*
 * Draws a line chart comparing average mood values with the current week's values, or shows a
 * locked overlay for users without the premium flag. Refresh reads the premium status from
 * UserModel and, if it is set, builds two series from MoodsModel: one for the average and one for
 * this week up to today. The chart object is created once and kept in a field. Later refreshes
 * swap its series and redraw the existing surface rather than building a new chart.
 */
#pragma warning disable RCS1213 // Remove unused member declaration.

namespace QuoteTest.Components.Stats.Moods {
    using System.Collections.Generic;
    using QuoteTest.Components.Utilities.Charts;
    using QuoteTest.Components.Utilities.Charts.Microcharts;
    using QuoteTest.Scripts.Models.Moods;
    using QuoteTest.Scripts.Models;
    using QuoteTest.Scripts.Utilities.SkiaSharForms;
    using QuoteTest.Scripts.Payments;
    using QuoteTest.Components.Utilities;
    using QuoteTest.Components.Utilities.Labels;
    using QuoteTest.Scripts.Utilities;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using SkiaSharp.Views.Forms;
    using QuoteTest.Components.Utilities.Charts.Microcharts.Constants;
    using System;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoodsAvgChartView : ContentView {
        /// <summary>
        /// Created lazily on the first premium Refresh and reused afterwards, so later calls only
        /// replace its Series.
        /// </summary>
        LineChart lineChart;
        public MoodsAvgChartView() {
            InitializeComponent();
        }

        public void Refresh() {
            // Returns before the chart is touched, so any chart already attached keeps its
            // previous series.
            if (!UserModel.Instance.FeatureStatus.premium) {
                this.LockedChartView.IsVisible = true;
                this.LockedChartView.LoadView();
                // The reason, image and text are set only when the loaded content is a
                // LockedChartView; otherwise the overlay is shown without them.
                if (this.LockedChartView.Content is LockedChartView lockedChart) {
                    lockedChart.Reason = GoPremiumReason.MoodAvgChart;
                    lockedChart.SetImage("mood_avg_chart_locked.png");
                    lockedChart.SetFormattedString("Discover your average mood for \n**every day** of the week");
                }
                return;
            }

            this.LockedChartView.IsVisible = false;
            // Besides hiding the overlay, this stops it from catching touches meant for the chart
            // beneath.
            this.LockedChartView.InputTransparent = true;

            // entries for Chart
            List<ChartSerie> chartSeries = new List<ChartSerie>();

            var averageEntries = MoodsModel.Instance.GetAverageEntries();
            foreach (var entry in averageEntries) {
                // The color is set on the entry objects MoodsModel returns, not on copies made
                // here.
                entry.Color = ColorUtil.TertiaryColor;
            }
            chartSeries.Add(new ChartSerie
            {
                Entries = averageEntries,
                Name = "Average",
                Color = ColorUtil.TertiaryColor.ToSKColor()
            });

            var curWeekEntries = MoodsModel.Instance.GetCurrentWeekAvgEntries();
            var today = TimeUtil.GetTodayMidnight();
            List<ChartEntry> entries = new List<ChartEntry>();
            // only show the entries that are supposed to be show
            for (int i = 0; i < 7 && i < curWeekEntries.Count; i++) {
                // Index 0 is Monday: the week is taken to start on Monday.
                var candidateDate = TimeUtil.GetWeekStart(today).AddDays(i);
                // The color is set before the date check, so an entry skipped by the break is
                // still recolored.
                var entry = curWeekEntries[i];
                entry.Color = ColorUtil.PrimaryColor;
                // Days after today are cut off. For example, if today is Wednesday, indexes 0 to 2
                // are added, and index 3 (Thursday) stops the loop. The loop also stops early if
                // the model returns fewer than seven entries.
                if(TimeUtil.GetDateZeroTime(candidateDate) > today) {
                    break;
                }
                entries.Add(entry);
            }
            chartSeries.Add(new ChartSerie
            {
                Entries = entries,
                Name = "Current Week",
                Color = ColorUtil.PrimaryColor.ToSKColor()
            });

            if(this.lineChart == null) {
                lineChart = CreateChart(ColorUtil.ReflectPrimaryVariantSemiTransparent);
            }

            // add serie to chart
            lineChart.Series = chartSeries;

            // The chart is already attached and its Series was just replaced on the same instance,
            // so a redraw is enough.
            if (this.ChartView.Chart != null) {
                this.ChartView.InvalidateSurface();
                return;
            }

            // set chart to be shown on chartView
            this.ChartView.Chart = this.lineChart;
        }

        /// <summary>
        /// The value axis is fixed to 0–5, and all pixel sizes go through SkiaUtils.ToProperSize.
        /// The same background color is passed both as a Xamarin color and as its SKColor
        /// conversion.
        /// </summary>
        LineChart CreateChart(Color backgroundColor) {
            return new MoodAvgChart {
                NumOfPlaceHolderLines = 6,
                BelowBackgroundColor = backgroundColor,
                BackgroundColor = backgroundColor.ToSKColor(),
                PointMode = PointMode.Circle,
                Margin = SkiaUtils.ToProperSize(48f),
                PointSize = SkiaUtils.ToProperSize(30f),
                LineSize = SkiaUtils.ToProperSize(4f),
                MaxValue = 5,
                MinValue = 0,
                PointAreaAlpha = 255,
                ValueLabelTextSize = SkiaUtils.ToProperSize(35f),
                ValueLabelOrientation = Orientation.Horizontal,
                ValueLabelOption = ValueLabelOption.None,
                LegendOption = SeriesLegendOption.None,
                LabelTextSize = SkiaUtils.ToProperSize(30f),
                LabelOrientation = QuoteTest.Components.Utilities.Charts.Microcharts.Constants.Orientation.Horizontal,
                Typeface = LabelUtils.LabelTypeface,
                ShowLabelsOnBottom = true,
                LabelColor = ColorUtil.DefaultBackgroundColor.ToSKColor(),
                ShowFirstPoint = false,
                ShowLastPoint = false,
                BottomMargin = SkiaUtils.ToProperSize(10f)
            };
        }
    }
}
