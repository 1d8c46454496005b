using System;
using System.Collections.Generic;
using System.Linq;
using QuoteTest.Components.Utilities.Charts.Microcharts.Constants;
using QuoteTest.Components.Utilities.Charts.Microcharts.Helpers;
using SkiaSharp;

namespace QuoteTest.Components.Utilities.Charts.Microcharts
{
    /// <summary>
    /// Base of the Skia charts drawn by ChartView: the entries, value range, label style and the
    /// reveal animation that moves AnimationProgress from 0 to 1 after the first draw.
    /// </summary>
    public abstract class Chart
    {
        private const double AnimationDurationMillis = 1000;

        private float? minValue;
        private float? maxValue;
        private bool animationStarted;

        internal event EventHandler Invalidated;

        public SKColor BackgroundColor { get; set; } = SKColors.White;

        public float Margin { get; set; } = 20;

        public float LabelTextSize { get; set; } = 16;

        public SKColor LabelColor { get; set; } = SKColors.Gray;

        public SKTypeface Typeface { get; set; }

        public Orientation LabelOrientation { get; set; } = Orientation.Default;

        public IEnumerable<ChartEntry> Entries { get; set; } = new List<ChartEntry>();

        public float AnimationProgress { get; private set; }

        /// <summary>
        /// Unless set, the lowest shown value, but never above 0.
        /// </summary>
        public float MinValue
        {
            get => minValue ?? Math.Min(0, ShownValues.DefaultIfEmpty(0).Min());
            set => minValue = value;
        }

        /// <summary>
        /// Unless set, the highest shown value, but never below 0.
        /// </summary>
        public float MaxValue
        {
            get => maxValue ?? Math.Max(0, ShownValues.DefaultIfEmpty(0).Max());
            set => maxValue = value;
        }

        public float ValueRange => MaxValue - MinValue;

        protected virtual IEnumerable<ChartEntry> AllEntries => Entries ?? Enumerable.Empty<ChartEntry>();

        private IEnumerable<float> ShownValues => AllEntries.Where(e => !e.Ignore).Select(e => (float)e.Value);

        public void Draw(SKCanvas canvas, int width, int height)
        {
            if (!animationStarted)
            {
                animationStarted = true;
                StartAnimation();
            }

            canvas.Clear(BackgroundColor);
            DrawContent(canvas, width, height);
        }

        public abstract void DrawContent(SKCanvas canvas, int width, int height);

        /// <summary>
        /// The returned handler keeps only a weak reference to the target; disposing it stops the
        /// callbacks.
        /// </summary>
        public InvalidatedWeakEventHandler<TTarget> ObserveInvalidate<TTarget>(TTarget target, Action<TTarget> onInvalidate)
            where TTarget : class
        {
            return new InvalidatedWeakEventHandler<TTarget>(this, target, onInvalidate);
        }

        protected void Invalidate()
        {
            Invalidated?.Invoke(this, EventArgs.Empty);
        }

        private void StartAnimation()
        {
            DateTime start = DateTime.Now;
            Timer.Create().Start(TimeSpan.FromMilliseconds(16), () =>
            {
                var t = (float)Math.Min(1, (DateTime.Now - start).TotalMilliseconds / AnimationDurationMillis);
                AnimationProgress = Ease.In(t);
                Invalidate();
                return t < 1;
            });
        }
    }
}
