/*
 * Draws a radar chart of ChartEntry values on a SkiaSharp canvas hosted in Xamarin.Forms, and maps
 * touches back to the entry whose angular sector was hit. Calling Draw invalidates the surface,
 * and PaintSurface routes into DrawImplementation. That method paints a grid of rings (polygons or
 * circles) and a fill circle. It then walks Entries pairwise around the circle, drawing radius
 * lines, an optional BaseEntries layer, and either filled triangles or pie wedges. Every position
 * passes through GetPoint, which scales a value against AbsoluteMinimum and ValueRange, both
 * derived from Entries, MaxValue and MinValue. None of the settings trigger a repaint by
 * themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuoteTest.Scripts.Utilities.Extensions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
namespace QuoteTest.Components.Utilities.Charts
{
    public class RadarChartView : SKCanvasView
    {
        /// <summary>
        /// The colour properties below are bindable but have no change callbacks, so setting one
        /// does not repaint; call Draw afterwards.
        /// </summary>
        public static readonly BindableProperty BorderLineColorProperty = BindableProperty.Create(
            "BorderLineColor",
            typeof(Color),
            typeof(RadarChartView),
            Color.LightGray,
            propertyChanged: null);

        public static readonly BindableProperty ValueBorderColorProperty = BindableProperty.Create(
            nameof(ValueBorderColor),
            typeof(Color),
            typeof(RadarChartView),
            Color.LightGray,
            propertyChanged: null);

        public static readonly BindableProperty MainCircleColorFillProperty = BindableProperty.Create(
            "MainCircleColorFill",
            typeof(Color),
            typeof(RadarChartView),
            Xamarin.Forms.Color.Transparent,
            propertyChanged: null);

        public static readonly BindableProperty BaseEntryBorderLineColorProperty = BindableProperty.Create(
            "BaseEntryBorderLineColor",
            typeof(Color),
            typeof(RadarChartView),
            Color.Transparent,
            propertyChanged: null);

        public static readonly BindableProperty ChartEntryOutlineColorProperty = BindableProperty.Create(
            "ChartEntryOutlineColor",
            typeof(Color),
            typeof(RadarChartView),
            propertyChanged: null);

        /// <summary>
        /// Values drawn as the main series. Null or empty makes painting return early and makes
        /// touches report no entry.
        /// </summary>
        public List<ChartEntry> Entries { get; set; }

        /// <summary>
        /// Optional second series drawn underneath Entries at the same angles. When it is non-empty
        /// it must hold at least as many items as Entries, because the draw loop reads it with
        /// ElementAt at every index of Entries.
        /// </summary>
        public List<ChartEntry> BaseEntries { get; set; }

        /// <summary>
        /// Switches from connected triangles to one constant-radius wedge per entry; this also
        /// shifts touch sectors by half a sector.
        /// </summary>
        public bool IsPieRadar { get; set; }

        public float BorderLineSize { get; set; } = 2;
        /// <summary>
        /// Applied with WithAlpha to BorderLineColor for grid rings, circles and radius lines,
        /// replacing that colour's own alpha.
        /// </summary>
        public byte BorderLineAlpha { get; set; } = 110;

        public float RadiusValueSize { get; set; } = 4;
        public float BaseEntriesBorderSize { get; set; } = 1;

        public int NumberOfCircles { get; set; } = 4;

        /// <summary>
        /// Scales the largest data value before it becomes MaxValue, for example 6 times 1.2 gives
        /// 7.2, which leaves headroom beyond the outermost point.
        /// </summary>
        public double MaxValueMultiplier { get; set; } = 1.0;
        public double MinValueMultipler { get; set; } = 1.0;

        public bool DrawPolygonInstadInnerCircles { get; set; } = true;

        public Color CenterColorGradient { get; set; } = Color.DarkGray;

        public event EventHandler<ClickedChartEntryArgs> OnEntryClicked;

        public Color BorderLineColor
        {
            get => (Color)GetValue(BorderLineColorProperty);
            set => SetValue(BorderLineColorProperty, value);
        }

        public Color ChartEntryOutlineColor
        {
            get => (Color)GetValue(ChartEntryOutlineColorProperty);
            set => SetValue(ChartEntryOutlineColorProperty, value);
        }

        public Color BaseEntryBorderLineColor
        {
            get => (Color)GetValue(BaseEntryBorderLineColorProperty);
            set => SetValue(BaseEntryBorderLineColorProperty, value);
        }

        public Color ValueBorderColor
        {
            get => (Color)GetValue(ValueBorderColorProperty);
            set => SetValue(ValueBorderColorProperty, value);
        }

        public bool DrawVerticesWithGradients { get; set; } = false;

        public Color MainCircleColorFill
        {
            get => (Color)GetValue(MainCircleColorFillProperty);
            set => SetValue(MainCircleColorFillProperty, value);
        }

        public bool DrawCirclePointsOnMaxRadius { get; set; } = true;

        /// <summary>
        /// Largest of both series' maxima, each times MaxValueMultiplier; an empty series
        /// contributes 0, and both empty gives 0 even if a value was set. The setter only stores a
        /// floor, so the data can raise the result but a set value never lowers it. Example: data
        /// max 6 and multiplier 1 give 6; setting 10 gives 10, setting 5 still gives 6.
        /// </summary>
        public double MaxValue
        {
            get
            {
                if (Entries.IsNullOrEmpty() && BaseEntries.IsNullOrEmpty())
                {
                    return 0;
                }

                double entryMaxValue = Entries.IsNullOrEmpty()
                    ? 0
                    : Entries.Max(x => x.Value) * MaxValueMultiplier;

                double baseEntryMaxValue = BaseEntries.IsNullOrEmpty()
                    ? 0
                    : BaseEntries.Max(x => x.Value) * MaxValueMultiplier;

                double highestValue = Math.Max(entryMaxValue, baseEntryMaxValue);

                return !InternalMaxValue.HasValue ? Math.Max(0, highestValue) : Math.Max(InternalMaxValue.Value, highestValue);
            }

            set => InternalMaxValue = value;
        }

        /// <summary>
        /// Mirror of MaxValue using Min and MinValueMultipler. Unset, it is capped at 0, so
        /// all-positive data still yields 0; a set value can only push the result lower.
        /// </summary>
        public double MinValue
        {
            get
            {
                if (Entries.IsNullOrEmpty() && BaseEntries.IsNullOrEmpty())
                {
                    return 0;
                }

                double entryMinValue = Entries.IsNullOrEmpty()
                    ? 0
                    : Entries.Min(x => x.Value) * MinValueMultipler;

                double baseEntryMinValue = BaseEntries.IsNullOrEmpty()
                    ? 0
                    : BaseEntries.Min(x => x.Value) * MinValueMultipler;

                double lowestValue = Math.Min(entryMinValue, baseEntryMinValue);

                return !InternalMinValue.HasValue ? Math.Min(0, lowestValue) : Math.Min(InternalMinValue.Value, lowestValue);
            }

            set => InternalMinValue = value;
        }

        protected double? InternalMinValue { get; set; }

        protected double? InternalMaxValue { get; set; }

        public bool DrawRadiusLines { get; set; } = true;

        #region Properties

        /// <summary>
        /// Smallest magnitude among the entry values, MaxValue, MinValue and the stored minimum (0
        /// when unset). It serves as the zero point of the radial scale; BaseEntries are not
        /// included directly.
        /// </summary>
        private double AbsoluteMinimum =>
            Entries.Select(x => x.Value).Concat(new[] { MaxValue, MinValue, InternalMinValue ?? 0 }).Min(x => Math.Abs(x));

        /// <summary>
        /// Largest magnitude over the same set, which with AbsoluteMinimum fixes the span mapped
        /// onto the full radius.
        /// </summary>
        private double AbsoluteMaximum =>
            Entries.Select(x => x.Value).Concat(new[] { MaxValue, MinValue, InternalMinValue ?? 0 }).Max(x => Math.Abs(x));


        /// <summary>
        /// Clamped to double.Epsilon so GetPoint and DrawPieEntry never divide by zero when every
        /// magnitude is equal.
        /// </summary>
        private double ValueRange =>
            Math.Max(AbsoluteMaximum - AbsoluteMinimum, double.Epsilon);

        public double StartAngle => 3.4033920764923096;

        #endregion


        public RadarChartView()
        {
            // Painting happens only through this handler; the finalizer removes it again.
            PaintSurface += OnPaintCanvas;
        }

        /// <summary>
        /// Requests a repaint. Needed after changing Entries or any setting, since none of them
        /// invalidate the surface.
        /// </summary>
        public void Draw()
        {
            InvalidateSurface();
        }

        void OnPaintCanvas(object sender, SKPaintSurfaceEventArgs e) => DrawImplementation(e.Surface.Canvas, e.Info.Width, e.Info.Height);

        /// <summary>
        /// Width and height are the surface size in pixels from SKPaintSurfaceEventArgs.Info.
        /// </summary>
        void DrawImplementation(SKCanvas canvas, int width, int height)
        {
            // Returns before the Clear call, so nothing is painted for a null or empty series.
            if (Entries.IsNullOrEmpty())
            {
                return;
            }

            var count = Entries.Count;

            canvas.Clear(BackgroundColor.ToSKColor());

            if (count > 0)
            {
                // center and size of canvas
                var center = new SKPoint(width / 2f, height / 2f);
                // Usable radius is half the smaller side minus the vertical margins, e.g. a
                // 400x300 surface with margins 10 and 10 gives (300 - 20) / 2 = 140.
                var radius = (Math.Min(width, height) - (float)(Margin.Top + Margin.Bottom)) / 2f;
                // Angle in radians between neighbouring entries, e.g. 5 entries give about 1.2566.
                var scale = (float)(Math.PI * 2 / count);

                // inital rotation 
                var currentAngle = StartAngle;
                var currentEntry = Entries[0];
                var currentPoint = GetPoint(currentEntry.Value, center, currentAngle, radius);

                // The base series is tracked in parallel with its own previous and current point;
                // null here disables the whole base layer for this paint.
                var currentBaseEntry = !BaseEntries.IsNullOrEmpty() ? BaseEntries[0] : null;
                var currentBasePoint = currentBaseEntry != null
                    ? GetPoint(currentBaseEntry.Value, center, StartAngle, radius)
                    : SKPoint.Empty;

                // circles
                if (DrawPolygonInstadInnerCircles)
                {
                    // The grid goes first and the fill circle is painted over it, so an opaque
                    // MainCircleColorFill hides the grid; the default Transparent does not.
                    DrawPolygon(canvas, center, radius);
                }
                else
                {
                    DrawPlaceholderCircles(canvas, center, radius);
                }

                // fill
                DrawMainColorFill(canvas, center, radius);

                // entries
                for (int i = 0; i < count; i++)
                {
                    // Each pass pairs entry i with entry (i + 1) % count. On the last pass
                    // nextIndex is 0 and the angle returns to StartAngle, which closes the shape.
                    var previousAngle = currentAngle;
                    var previousEntry = currentEntry;
                    var previousPoint = currentPoint;

                    var previousBaseEntry = currentBaseEntry;
                    var previousBasePoint = currentBasePoint;

                    var nextIndex = (i + 1) % count;

                    currentAngle = StartAngle + (scale * nextIndex);
                    currentEntry = Entries.ElementAt(nextIndex);

                    if (IsPieRadar)
                    {
                        // shift each sector by the same amount
                        previousPoint = GetPoint(previousEntry.Value, center, previousAngle, radius);
                        // Both wedge corners use the previous entry's value, so each sector has
                        // one radius set by its own value, not a slope toward the neighbour.
                        currentPoint = GetPoint(previousEntry.Value, center, currentAngle, radius);
                    }
                    else
                    {
                        // continue to add all the entries one after the other
                        currentPoint = GetPoint(currentEntry.Value, center, currentAngle, radius);
                    }

                    if (DrawRadiusLines)
                    {
                        // In pie mode the line starts at the centre, because the value point would
                        // sit on the wedge edge; otherwise it runs from the value point out to the
                        // MaxValue rim.
                        DrawRadiusLineValues(canvas,
                            previousEntry,
                            !IsPieRadar ? previousPoint : center,
                            center,
                            previousAngle,
                            radius);
                    }

                    if (previousBaseEntry != null)
                    {
                        // Drawn before the entry triangles so the main series paints over the base
                        // layer.
                        currentBaseEntry = BaseEntries.ElementAt(nextIndex);
                        currentBasePoint = GetPoint(currentBaseEntry.Value, center, currentAngle, radius);

                        // triangle between 2 points and the center, transparent base value fill
                        DrawVertices(canvas,
                            previousBaseEntry,
                            currentBaseEntry,
                            previousBasePoint,
                            currentBasePoint,
                            center);

                        // triangle borders to separate the base value inner fill
                        DrawGradientLines(
                            canvas,
                            previousBaseEntry,
                            currentBaseEntry,
                            center,
                            previousBasePoint,
                            currentBasePoint,
                            BaseEntryBorderLineColor.ToSKColor(),
                            BaseEntriesBorderSize);
                    }

                    // triangle between 2 points and the center, inner fill
                    if (!IsPieRadar)
                    {
                        DrawVertices(canvas, previousEntry, currentEntry, previousPoint, currentPoint, center);
                    }
                    else
                    {
                        // Passes currentAngle plus one more sector as the arc start and one sector
                        // as its sweep, both in radians; DrawPieEntry converts them to degrees.
                        DrawPieEntry(canvas, center, previousEntry, currentAngle + scale, scale, radius);
                    }

                    if (!IsPieRadar)
                    {
                        DrawGradientLines(
                            canvas,
                            previousEntry,
                            currentEntry,
                            center,
                            previousPoint,
                            currentPoint,
                            ValueBorderColor.ToSKColor(),
                            RadiusValueSize);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the spoke from the centre to currPoint and then the outer edge from currPoint to
        /// nextPoint, both in one colour. Across the loop the edges join into the outline, and the
        /// spokes separate the triangles.
        /// </summary>
        void DrawGradientLines(
            SKCanvas canvas,
            ChartEntry currentEntry,
            ChartEntry nextEntry,
            SKPoint center,
            SKPoint currPoint,
            SKPoint nextPoint,
            SKColor borderColor,
            float gradientSize)
        {
            canvas.DrawGradientLine(center, borderColor, currPoint, borderColor, gradientSize);
            canvas.DrawGradientLine(currPoint, borderColor, nextPoint, borderColor, gradientSize);
        }

        void DrawPlaceholderCircles(SKCanvas canvas, SKPoint center, float radius)
        {
            // Counts down from the outermost circle. Radii are radius * (i + 1) / NumberOfCircles,
            // e.g. radius 100 with 4 circles gives 100, 75, 50, 25. These circles are fixed
            // fractions of the radius, not data values.
            for (int i = NumberOfCircles - 1; i >= 0; i--)
            {
                //background placeholder circles
                using (var paint = new SKPaint
                {
                    Style = SKPaintStyle.Stroke,
                    StrokeWidth = BorderLineSize,
                    Color = BorderLineColor.ToSKColor().WithAlpha(BorderLineAlpha),
                    IsAntialias = true,
                    FilterQuality = SKFilterQuality.High
                })
                {
                    canvas.DrawCircle(center.X, center.Y, (radius * (i + 1)) / NumberOfCircles, paint);
                }
            }
        }

        /// <summary>
        /// Covers the full chart radius; it is painted after the grid and before any entries.
        /// </summary>
        void DrawMainColorFill(SKCanvas canvas, SKPoint center, float radius)
        {
            using (var paint = new SKPaint
            {
                Style = SKPaintStyle.Fill,
                Color = MainCircleColorFill.ToSKColor(),
                IsAntialias = true,
            })
            {
                canvas.DrawCircle(center.X, center.Y, radius, paint);
            }
        }

        /// <summary>
        /// Draws NumberOfCircles closed polygons, one vertex per entry, at values that are equal
        /// steps of MaxValue. Because each vertex goes through GetPoint, ring spacing follows the
        /// data scale. Example: MaxValue 6, 4 rings, AbsoluteMinimum 0 gives values 1.5, 3, 4.5 and
        /// 6 at 25%, 50%, 75% and 100% of the radius.
        /// </summary>
        void DrawPolygon(SKCanvas canvas, SKPoint center, float radius)
        {
            int count = Entries.Count;
            double currentAngle = StartAngle;
            var scale = (float)(Math.PI * 2 / count);
            var maxValue = MaxValue;

            using (var paint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                StrokeWidth = BorderLineSize,
                Color = BorderLineColor.ToSKColor().WithAlpha(BorderLineAlpha),
                IsAntialias = true,
                FilterQuality = SKFilterQuality.High
            })
            {
                for (int i = 0; i < NumberOfCircles; i++)
                {
                    // Each ring restarts at StartAngle, and the modulo on nextIndex makes its last
                    // segment return to the first vertex.
                    currentAngle = StartAngle;
                    var value = (maxValue * (i + 1)) / NumberOfCircles;
                    var currPoint = GetPoint(value, center, currentAngle, radius);

                    for (int j = 0; j < count; j++)
                    {
                        var prevPoint = currPoint;
                        var nextIndex = (j + 1) % count;
                        currentAngle = StartAngle + (scale * nextIndex);
                        currPoint = GetPoint(value, center, currentAngle, radius);
                        canvas.DrawLine(prevPoint, currPoint, paint);
                    }
                }
            }
        }

        void DrawRadiusLineValues(
            SKCanvas canvas,
            ChartEntry chartEntry,
            SKPoint valuePoint,
            SKPoint center,
            double angle,
            double radius)
        {
            using (var paint = new SKPaint
            {
                Style = SKPaintStyle.Stroke,
                StrokeWidth = BorderLineSize,
                Color = BorderLineColor.ToSKColor().WithAlpha(BorderLineAlpha),
                IsAntialias = true
            })
            {
                // The rim point is where MaxValue maps, which is the full radius only when
                // MaxValue has the largest magnitude in the scale.
                var endPointLine = GetPoint(MaxValue, center, angle, radius);
                canvas.DrawLine(valuePoint.X, valuePoint.Y, endPointLine.X, endPointLine.Y, paint);

                if (DrawCirclePointsOnMaxRadius)
                {
                    // A 12-pixel dot in the entry's own colour marks its axis on the rim.
                    canvas.DrawPoint(endPointLine, chartEntry.Color.ToSKColor(), 12f, true);
                }
            }
        }

        void DrawVertices(
            SKCanvas canvas,
            ChartEntry currentEntry,
            ChartEntry nextEntry,
            SKPoint point,
            SKPoint nextPoint,
            SKPoint center)
        {
            // Each call submits one triangle: this point, the next point and the centre.
            var coordinates = new[] { point, nextPoint, center };
            SKColor[] scColor = null;

            // With gradients, the vertex colours are blended across the triangle, from each
            // entry's colour toward CenterColorGradient at the centre. Otherwise all three
            // vertices take the current entry's colour, so the triangle is solid.
            if (DrawVerticesWithGradients)
            {
                scColor = new[]
                {
                    currentEntry.Color.ToSKColor(),
                    nextEntry.Color.ToSKColor(),
                    CenterColorGradient.ToSKColor(),
                };
            }
            else
            {
                scColor = new[]
                {
                    currentEntry.Color.ToSKColor(),
                    currentEntry.Color.ToSKColor(),
                    currentEntry.Color.ToSKColor(),
                };
            }

            using (var paint = new SKPaint { IsAntialias = true })
            {
                canvas.DrawVertices(SKVertexMode.Triangles, coordinates, scColor, paint);
            }
        }

        void DrawPieEntry(
            SKCanvas canvas,
            SKPoint center,
            ChartEntry currentEntry,
            double startAngle,
            double sweepAngle,
            float radius)
        {
            // Same normalisation as GetPoint, so a wedge reaches exactly as far as a radar point
            // with the same value would.
            var normalizedValue = Math.Abs(currentEntry.Value - AbsoluteMinimum) / ValueRange;
            float scale = (float)(radius * normalizedValue);
            // Square bounding the wedge's arc, with half-side equal to the scaled radius.
            var innerRectangle = new SKRect(center.X - scale, center.Y - scale, center.X + scale, center.Y + scale);

            using (var path = new SKPath())
            using (var backgroundFillPaint = new SKPaint())
            using (var outlinePaint = new SKPaint())
            {
                path.MoveTo(center);
                // ArcTo with forceMoveTo false adds a line from the centre to the arc start, so
                // the path forms a wedge; filling closes it back to the centre.
                path.ArcTo(innerRectangle, (float)UnitConverters.RadiansToDegrees(startAngle), (float)UnitConverters.RadiansToDegrees(sweepAngle), false);

                backgroundFillPaint.Style = SKPaintStyle.Fill;
                // Fill alpha is fixed at 200 regardless of the entry colour's own alpha; the
                // outline is then stroked over the fill.
                backgroundFillPaint.Color = currentEntry.Color.ToSKColor().WithAlpha(200);

                outlinePaint.Style = SKPaintStyle.Stroke;
                outlinePaint.StrokeWidth = 2.0f;
                outlinePaint.Color = ChartEntryOutlineColor.ToSKColor();

                canvas.DrawPath(path, backgroundFillPaint);
                canvas.DrawPath(path, outlinePaint);
            }
        }

        #region Helper Methods

        /// <summary>
        /// Uses the parameters to find a point at [ x = cos(angle) * radius + center ] and [ y = sin(angle) * radius + center ] 
        /// </summary>
        /// <returns>The point at the end of the angle with the given magnitude.</returns>
        /// <param name="value">Magnitude of the point.</param>
        /// <param name="center">Center of the circle, offset of the angle.</param>
        /// <param name="angle">Angle.</param>
        /// <param name="radius">Radius.</param>
        public SKPoint GetPoint(double value, SKPoint center, double angle, double radius)
        {
            // Example: values 2, 4, 6 with defaults give AbsoluteMinimum 0 and ValueRange 6, so
            // value 4 with radius 90 lands 60 pixels from the centre. The offset starts on the
            // positive y axis, which points down on screen, and is rotated by angle radians.
            var normalizedValue = Math.Abs(value - AbsoluteMinimum) / ValueRange;
            var point = new SKPoint(0f, (float)(radius * normalizedValue));
            var matrix = SKMatrix.MakeRotation((float)angle);
            return center + matrix.MapPoint(point);
        }

        /// <summary>
        /// Returns the point position that the the Object name at the given index should be place at. This creates
        /// a point that is offset from the outer edge of the pentagon by the radius offset.
        /// </summary>
        /// <returns>The label text position.</returns>
        /// <param name="index">Index of the name text.</param>
        /// <param name="width">Width of the canvas.</param>
        /// <param name="height">Height of the canvas.</param>
        /// <param name="radiusOffset">Offset required so that the distance from each point is equal to the offset</param>
        public SKPoint GetLabelTextPosition(int index, int width, int height, int radiusOffset)
        {
            // Uses the same StartAngle and sector size as the drawing, so label n lines up with
            // entry n's axis.
            int count = Entries.Count();
            var scale = (float)(Math.PI * 2 / count);

            // Find the section of the pentagon that we are currently at.
            int realIndex = index % count;
            double currentAngle = StartAngle + (scale * realIndex);

            // Integer division here rounds the centre down. Unlike DrawImplementation, the radius
            // ignores Margin before radiusOffset is added.
            var center = new SKPoint(width / 2, height / 2);
            var radius = (Math.Min(width, height) / 2);

            // The Max value ensures that the outer valued dots are exactly maxValue away from the center, or that the
            //      maximum dot in the database will be a distance of maxValue from the center.
            return GetPoint(MaxValue, center, currentAngle, radius + radiusOffset);
        }

        /// <summary>
        /// SKCanvasView delivers touches here only when EnableTouchEvents is set. Every touch
        /// raises OnEntryClicked, either with the hit entry or with NoChartArgs.
        /// </summary>
        protected override void OnTouch(SKTouchEventArgs e)
        {
            base.OnTouch(e);

            // CanvasSize is in pixels, matching the coordinates that the draw path uses.
            var center = new SKPoint(CanvasSize.Width / 2, CanvasSize.Height / 2);

            if (Entries.IsNullOrEmpty())
            {
                OnEntryClicked?.Invoke(this, ClickedChartEntryArgs.NoChartArgs);

                return;
            }

            double deltaX = e.Location.X - center.X;
            double angleRad = Math.Atan2(e.Location.Y - center.Y, deltaX); //find the angle that the touch was made at

            // With screen y pointing down, straight up gives -pi/2 from Atan2, so after the shift
            // 12 o'clock is 0 and angles grow clockwise.
            angleRad = angleRad + 0.5f * Math.PI; //equates to adding 90 degrees. Needed to reset the 0 degrees to 12 o'clock position.

            var entryFrameAngle = (float)((2.0f * Math.PI) / Entries.Count);

            if (IsPieRadar)
            {
                // Moves sector boundaries by half a sector in pie mode, so each sector of the
                // touch test is centred on its entry's direction.
                angleRad += entryFrameAngle / 2.0f;
            }

            //vertical screen is now positive counter-clockwise. Must normlize back into quadrants 1...4
            if (angleRad < 0)
            {
                angleRad += (float)(2.0f * Math.PI);
            }
            //vertical screen is now positive counter-clockwise. Must normlize back into quadrants 1...4
            if (angleRad > (2.0f * Math.PI))
            {
                angleRad -= (float)(2.0f * Math.PI);
            }

            // Truncation picks the sector, e.g. 4 entries give pi/2 sectors, and a touch directly
            // right of the centre gives 0 + pi/2, so index 1. An angle of exactly 2 pi yields
            // index equal to Count, which falls into the no-entry branch.
            var index = (int)(angleRad / entryFrameAngle);

            if (index >= 0 && index < Entries.Count)
            {
                OnEntryClicked?.Invoke(this, new ClickedChartEntryArgs(Entries[index]));
            }
            else
            {
                OnEntryClicked?.Invoke(this, ClickedChartEntryArgs.NoChartArgs);
            }
        }


        /// <summary>
        /// Same angle-to-sector mapping as OnTouch, but it returns the entry, or null when Entries
        /// is empty or the index falls outside the list, instead of raising the event.
        /// </summary>
        public ChartEntry ClickedOnChartEntry(double x, double y)
        {
            var center = new SKPoint(CanvasSize.Width / 2f, CanvasSize.Height / 2f);

            if (Entries.IsNullOrEmpty())
            {
                return null;
            }

            var deltaX = x - center.X;
            var angle = Math.Atan2(y - center.Y, deltaX);
            angle += 0.5f * Math.PI; //equates to adding 90 degrees. Needed to reset the 0 degrees to 12 o'clock position.

            var entryAngle = (float)((2.0f * Math.PI) / Entries.Count);

            if (IsPieRadar)
            {
                angle += entryAngle / 2.0f;
            }

            //vertical screen is now positive counter-clockwise. Must normlize back into quadrants 1...4
            if (angle < 0)
            {
                angle += (float)(2.0f * Math.PI);
            }
            //vertical screen is now positive counter-clockwise. Must normlize back into quadrants 1...4
            if (angle > (2.0f * Math.PI))
            {
                angle -= (float)(2.0f * Math.PI);
            }

            var index = (int)(angle / entryAngle);

            return index >= 0 && index < Entries.Count
                ? Entries[index]
                : null;
        }
        #endregion

        #region IDisposable Support

        /// <summary>
        /// Removes the PaintSurface handler added in the constructor.
        /// </summary>
        ~RadarChartView()
        {
            PaintSurface -= OnPaintCanvas;
        }
        #endregion
    }
}
