/*
 * Lays out and paints a line chart in one DrawContent pass. It measures the value labels, derives
 * the header height, the graph height, the horizontal step and the y of zero, then computes every
 * serie's point positions into drawnSeries. The painting methods read that cache and drawnOrigin,
 * so they only work after DrawContent in the same pass. Subclasses can replace OnDrawContentEnd to
 * change what is painted over the graph.
 */
using System.Collections.Generic;
using System.Linq;
using QuoteTest.Components.Utilities.Charts.Microcharts.Constants;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities.Charts.Microcharts
{
    /// <summary>
    /// Draws one line per serie (or one line through Entries when no serie is set), with point
    /// markers, value labels and entry labels under the graph. Points rise from the origin with
    /// AnimationProgress.
    /// </summary>
    public class LineChart : Chart
    {
        /// <summary>
        /// Rebuilt on each DrawContent; in each tuple the entries and points lists share indexes.
        /// </summary>
        private readonly List<(ChartSerie serie, List<ChartEntry> entries, SKPoint[] points)> drawnSeries =
            new List<(ChartSerie, List<ChartEntry>, SKPoint[])>();

        /// <summary>
        /// Y of value 0 from the last layout, used as the floor of the area under a line.
        /// </summary>
        private float drawnOrigin;

        public IEnumerable<ChartSerie> Series { get; set; } = new List<ChartSerie>();

        public Color BelowBackgroundColor { get; set; } = Color.Transparent;

        public PointMode PointMode { get; set; } = PointMode.Circle;

        public float PointSize { get; set; } = 14;

        public byte PointAreaAlpha { get; set; } = 100;

        public float LineSize { get; set; } = 3;

        public SKPathEffect DashEffect { get; set; } = SKPathEffect.CreateDash(new[] { 10f, 10f }, 0);

        public float ValueLabelTextSize { get; set; } = 18;

        public Orientation ValueLabelOrientation { get; set; } = Orientation.Default;

        public ValueLabelOption ValueLabelOption { get; set; } = ValueLabelOption.TopOfElement;

        public SeriesLegendOption LegendOption { get; set; } = SeriesLegendOption.None;

        public bool ShowLabelsOnBottom { get; set; }

        public bool ShowFirstPoint { get; set; } = true;

        public bool ShowLastPoint { get; set; } = true;

        public float BottomMargin { get; set; }

        public float BottomGraphAreaMargin { get; set; }

        public float BottomLabelOffset { get; set; }

        /// <summary>
        /// When true the bottom labels take no height from the graph area.
        /// </summary>
        public bool IgnoreBottomLabelsBoundSize { get; set; }

        /// <summary>
        /// Makes MinValue, MaxValue and the label measuring span every serie's entries instead of
        /// Entries alone.
        /// </summary>
        protected override IEnumerable<ChartEntry> AllEntries => SeriesToDraw.SelectMany(s => s.Entries ?? Enumerable.Empty<ChartEntry>());

        /// <summary>
        /// Without series, Entries is wrapped in one serie with no colour, so its line takes the
        /// colour of its first shown entry; this sequence is therefore never empty.
        /// </summary>
        private IEnumerable<ChartSerie> SeriesToDraw => Series != null && Series.Any()
            ? Series
            : new[] { new ChartSerie { Entries = Entries, Color = null } };

        public override void DrawContent(SKCanvas canvas, int width, int height)
        {
            var valueLabelSizes = MeasureValueLabels();
            var headerHeight = CalculateHeaderHeight(valueLabelSizes);
            var labelsHeight = ShowLabelsOnBottom && !IgnoreBottomLabelsBoundSize ? LabelTextSize + BottomLabelOffset : 0;
            // Example: height 300, header 20, no bottom margins, bottom labels of size 16 with
            // offset 4 gives 300 - 20 - 20 = 260.
            var graphHeight = height - headerHeight - BottomMargin - BottomGraphAreaMargin - labelsHeight;
            // All series share one horizontal step sized by the longest serie, so index i sits at
            // the same x in every serie.
            var count = SeriesToDraw.Max(s => s.Entries?.Count() ?? 0);
            // Example: width 400, Margin 20 and 5 entries give a step of 360 / 4 = 90, with points
            // at x 20, 110, ..., 380; with one entry or none the step is the full inner width.
            var itemSize = new SKSize(count > 1 ? (width - 2 * Margin) / (count - 1) : width - 2 * Margin, graphHeight);
            drawnOrigin = CalculateYOrigin(itemSize.Height, headerHeight);

            drawnSeries.Clear();
            foreach (var serie in SeriesToDraw)
            {
                var entries = serie.Entries?.ToList() ?? new List<ChartEntry>();
                // At AnimationProgress 0 every point sits at drawnOrigin; at 1 it sits at its
                // value. Example: range 0 to 100, header 20, height 260: value 25 ends at 20 +
                // 0.75 * 260 = 215, zero is at 280, and at progress 0.5 the point is at 247.5.
                var points = entries.Select((e, i) => new SKPoint(Margin + i * itemSize.Width,
                    headerHeight + (1 - AnimationProgress) * (drawnOrigin - headerHeight) +
                    (MaxValue - (float)e.Value) / ValueRange * itemSize.Height * AnimationProgress)).ToArray();
                drawnSeries.Add((serie, entries, points));
            }

            // The area below the graph, across the full width, is filled with
            // BelowBackgroundColor.
            var graphBottom = headerHeight + itemSize.Height;
            using (var paint = new SKPaint { Color = BelowBackgroundColor.ToSKColor(), Style = SKPaintStyle.Fill })
            {
                canvas.DrawRect(SKRect.Create(0, graphBottom, width, height - graphBottom), paint);
            }

            if (ShowLabelsOnBottom)
            {
                // Skia draws text on its baseline, so adding LabelTextSize puts the top of the
                // labels near the offset line.
                DrawBottomLabels(canvas, graphBottom + BottomGraphAreaMargin + BottomLabelOffset + LabelTextSize);
            }

            OnDrawContentEnd(canvas, itemSize, drawnOrigin, valueLabelSizes);
        }

        protected virtual void OnDrawContentEnd(SKCanvas canvas, SKSize itemSize, float origin,
            Dictionary<ChartEntry, SKRect> valueLabelSizes)
        {
            // Lines first, then points over them, then value labels on top.
            DrawSeriesLine(canvas, itemSize);
            DrawPoints(canvas);
            DrawValueLabels(canvas, itemSize, valueLabelSizes);
        }

        /// <summary>
        /// The y of value 0, or of the nearest bound when 0 is outside the range.
        /// </summary>
        protected float CalculateYOrigin(float itemHeight, float headerHeight)
        {
            // With the default MinValue and MaxValue zero always lies in the range; the clamp
            // matters only when they are set, e.g. 10 to 50 puts the origin at the graph bottom.
            var zero = System.Math.Max(MinValue, System.Math.Min(MaxValue, 0));
            return headerHeight + (MaxValue - zero) / ValueRange * itemHeight;
        }

        protected float CalculateHeaderHeight(Dictionary<ChartEntry, SKRect> valueLabelSizes)
        {
            // Only TopOfChart labels add a header row: Margin, the tallest label, then Margin
            // again.
            if (ValueLabelOption != ValueLabelOption.TopOfChart || valueLabelSizes.Count == 0)
            {
                return Margin;
            }

            return Margin + valueLabelSizes.Values.Max(r => r.Height) + Margin;
        }

        protected Dictionary<ChartEntry, SKRect> MeasureValueLabels()
        {
            var sizes = new Dictionary<ChartEntry, SKRect>();
            // Ignored entries are not measured, and an entry without a size gets no value label.
            if (ValueLabelOption == ValueLabelOption.None)
            {
                return sizes;
            }

            using (var paint = new SKPaint { TextSize = ValueLabelTextSize, Typeface = Typeface })
            {
                foreach (var entry in AllEntries.Where(e => !e.Ignore))
                {
                    var bounds = new SKRect();
                    // The bounds' height sets the header height and the y of TopOfChart labels.
                    paint.MeasureText(entry.Value.ToString(), ref bounds);
                    sizes[entry] = bounds;
                }
            }

            return sizes;
        }

        protected void DrawSeriesLine(SKCanvas canvas, SKSize itemSize)
        {
            foreach (var (serie, entries, points) in drawnSeries)
            {
                if (serie.LineMode == LineMode.None || points.Length < 2)
                {
                    continue;
                }

                // Ignored entries are left out of the indexes, so the line runs straight across
                // them between their shown neighbours.
                var shown = Enumerable.Range(0, points.Length).Where(i => !entries[i].Ignore).ToList();
                if (serie.OnlyFirstAndLast && shown.Count > 2)
                {
                    shown = new List<int> { shown.First(), shown.Last() };
                }

                // Fewer than two shown points leave nothing to connect.
                if (shown.Count < 2)
                {
                    continue;
                }

                var color = serie.Color ?? entries[shown[0]].Color.ToSKColor();
                using (var path = new SKPath())
                using (var paint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    Color = color,
                    StrokeWidth = serie.LineSize ?? LineSize,
                    IsAntialias = true,
                    PathEffect = serie.UseDashEffect ? DashEffect : null
                })
                {
                    path.MoveTo(points[shown[0]]);
                    for (int i = 1; i < shown.Count; i++)
                    {
                        var from = points[shown[i - 1]];
                        var to = points[shown[i]];
                        if (serie.LineMode == LineMode.Spline)
                        {
                            var middleX = (from.X + to.X) / 2;
                            // Both control points sit at the middle x, at the start and end
                            // heights, so the curve leaves and enters each point flat. Example:
                            // (20,100) to (110,40) uses controls (65,100) and (65,40).
                            path.CubicTo(middleX, from.Y, middleX, to.Y, to.X, to.Y);
                        }
                        else
                        {
                            path.LineTo(to);
                        }
                    }

                    canvas.DrawPath(path, paint);

                    // This extends the already stroked path down to the origin and back, so it
                    // must come after the stroke; the same paint is switched to a fill without the
                    // dash.
                    if (serie.DrawLineAreaProjection)
                    {
                        path.LineTo(points[shown.Last()].X, drawnOrigin);
                        path.LineTo(points[shown[0]].X, drawnOrigin);
                        path.Close();
                        paint.Style = SKPaintStyle.Fill;
                        paint.PathEffect = null;
                        paint.Color = color.WithAlpha(DefaultValues.BarAreaAlpha);
                        canvas.DrawPath(path, paint);
                    }
                }
            }
        }

        protected void DrawPoints(SKCanvas canvas)
        {
            if (PointMode == PointMode.None)
            {
                return;
            }

            foreach (var (serie, entries, points) in drawnSeries)
            {
                for (int i = 0; i < points.Length; i++)
                {
                    // A point is skipped when ignored, when the serie shows only checkpoints and
                    // this is none, or when it is a hidden first or last point.
                    if (entries[i].Ignore || (serie.ShowOnlyCheckpoints && !entries[i].IsCheckPoint) ||
                        (i == 0 && !ShowFirstPoint) || (i == points.Length - 1 && !ShowLastPoint))
                    {
                        continue;
                    }

                    using (var paint = new SKPaint
                    {
                        Style = SKPaintStyle.Fill,
                        Color = entries[i].Color.ToSKColor().WithAlpha(PointAreaAlpha),
                        IsAntialias = true
                    })
                    {
                        if (PointMode == PointMode.Square)
                        {
                            // The square is centred on the point, PointSize wide.
                            canvas.DrawRect(SKRect.Create(points[i].X - PointSize / 2, points[i].Y - PointSize / 2, PointSize, PointSize), paint);
                        }
                        else
                        {
                            canvas.DrawCircle(points[i], PointSize / 2, paint);
                        }
                    }
                }
            }
        }

        protected void DrawValueLabels(SKCanvas canvas, SKSize itemSize, Dictionary<ChartEntry, SKRect> valueLabelSizes)
        {
            foreach (var (serie, entries, points) in drawnSeries)
            {
                for (int i = 0; i < points.Length; i++)
                {
                    if (!valueLabelSizes.TryGetValue(entries[i], out SKRect size))
                    {
                        continue;
                    }

                    // TopOfChart labels share the header row, each with its baseline at Margin
                    // plus its own height; other labels sit PointSize above their point.
                    var y = ValueLabelOption == ValueLabelOption.TopOfChart ? Margin + size.Height : points[i].Y - PointSize;
                    using (var paint = new SKPaint
                    {
                        TextSize = ValueLabelTextSize,
                        Typeface = Typeface,
                        Color = entries[i].Color.ToSKColor(),
                        IsAntialias = true,
                        TextAlign = SKTextAlign.Center
                    })
                    {
                        canvas.DrawText(entries[i].Value.ToString(), points[i].X, y, paint);
                    }
                }
            }
        }

        private void DrawBottomLabels(SKCanvas canvas, float y)
        {
            // Labels and their x positions come from the longest serie, which matches the shared
            // step.
            var (_, entries, points) = drawnSeries.OrderByDescending(s => s.points.Length).First();
            using (var paint = new SKPaint
            {
                TextSize = LabelTextSize,
                Typeface = Typeface,
                Color = LabelColor,
                IsAntialias = true,
                TextAlign = SKTextAlign.Center
            })
            {
                for (int i = 0; i < points.Length; i++)
                {
                    if (!string.IsNullOrEmpty(entries[i].LabelText))
                    {
                        canvas.DrawText(entries[i].LabelText, points[i].X, y, paint);
                    }
                }
            }
        }
    }
}
