/*
 * Draws a line chart of mood averages with horizontal guide lines added behind the base chart's
 * output. DrawContent stores the canvas size and then hands off to the base chart, which calls
 * OnDrawContentEnd. That hook draws the guide lines first, then the series line, points and value
 * labels. The stored width is read by DrawGraphLine, so DrawContent must run before the hook.
 */
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using QuoteTest.Components.Utilities.Charts;
using QuoteTest.Components.Utilities.Charts.Microcharts;
using QuoteTest.Scripts.Utilities.SkiaSharForms;
using SkiaSharp;
using Xamarin.Forms;

namespace QuoteTest.Components.Stats.Moods
{
    public class MoodAvgChart : LineChart
    {
        float measuredWidth, measuredHeight;

        public int NumOfPlaceHolderLines { get; set; }
        public bool DrawAllValueLabels { get; set; } = true;


        public override void DrawContent(SKCanvas canvas, int width, int height)
        {
            measuredWidth = width;
            measuredHeight = height;

            base.DrawContent(canvas, width, height);
        }

        protected override void OnDrawContentEnd(SKCanvas canvas, SKSize itemSize, float origin,
            Dictionary<ChartEntry, SKRect> valueLabelSizes)
        {
            DrawPlaceholderLines(canvas, itemSize);
            DrawSeriesLine(canvas, itemSize);
            DrawPoints(canvas);
            DrawValueLabels(canvas, itemSize, valueLabelSizes);
        }

        void DrawPlaceholderLines(SKCanvas canvas, SKSize itemSize)
        {
            // With zero lines requested, the header is not measured and nothing is drawn.
            if (NumOfPlaceHolderLines == 0)
            {
                return;
            }

            var valueLabelSizes = MeasureValueLabels();
            var headerWithLegendHeight = CalculateHeaderHeight(valueLabelSizes);

            double value = MinValue;
            // Despite its name, range holds the maximum value, not a span.
            double range = MaxValue;

            // For example, Min 1, Max 5 and 5 lines give a gap of (5-1+1)/5 = 1, so lines fall at
            // 1, 2, 3, 4 and 5.
            var gap = (range - value + 1) / NumOfPlaceHolderLines;

            if (NumOfPlaceHolderLines == 2)
            {
                // With two lines, the gap spans the whole range, so lines mark only min and max.
                gap = range - value;
            }

            if (NumOfPlaceHolderLines == 3 && (range - value) >= NumOfPlaceHolderLines)
            {
                // With three lines, the gap is half the span, so Min 1 and Max 5 give lines at 1,
                // 3 and 5.
                gap = (range - value) / 2;
            }


            for (int i = 0; i < NumOfPlaceHolderLines; i++)
            {
                // When DrawAllValueLabels is false, only the first and last lines are labelled.
                DrawGraphLine(canvas, measuredWidth, value + (i * gap), itemSize, headerWithLegendHeight,
                    DrawAllValueLabels || i == 0 || i == NumOfPlaceHolderLines - 1);
            }
        }

        void DrawGraphLine(SKCanvas canvas,
            float width,
            double value,
            SKSize itemSize,
            float headerWithLegendHeight,
            bool drawLabel)
        {
            float origin = CalculateYOrigin(itemSize.Height, headerWithLegendHeight);

            // At AnimationProgress 0 the line sits at the origin. At 1, a value equal to MaxValue
            // lands at the header bottom and lower values move down in proportion to the item
            // height.
            var y = headerWithLegendHeight + ((1 - AnimationProgress) * (origin - headerWithLegendHeight) +
                    (MaxValue - (float)value) / ValueRange * itemSize.Height * AnimationProgress);

            using (var paint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                Color = SKColors.White.WithAlpha((byte)105),
                IsStroke = true,
                IsAntialias = true
            })
            {
                canvas.DrawLine(new SKPoint(Margin, (float)y), new SKPoint(width - Margin, (float)y), paint);
            }

            if (!drawLabel)
            {
                return;
            }

            using (var paint = new SKPaint()
            {
                TextSize = ValueLabelTextSize,
                Style = SKPaintStyle.Stroke,
                Color = SKColors.White,
                StrokeWidth = 2,
                IsAntialias = true
            })
            {
                // Invariant culture keeps the decimal separator a dot whatever the device locale.
                canvas.DrawText(value.ToString(CultureInfo.InvariantCulture),
                    new SKPoint(0, (float)y + 15f.ToProperSize()),
                    paint);
            }
        }
    }
}
