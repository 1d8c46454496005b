/*
 * Groups a named collection of chart entries with optional color and line settings and several
 * display flags, holding data only with no behavior of its own.
 */
using QuoteTest.Components.Utilities.Charts.Microcharts.Constants;
using SkiaSharp;
using System.Collections.Generic;

namespace QuoteTest.Components.Utilities.Charts.Microcharts
{
    public class ChartSerie
	{
        public string Name { get; set; } = "Default";
        /// <summary>
        /// No default is given, so Entries is null until assigned.
        /// </summary>
        public IEnumerable<ChartEntry> Entries { get; set; }
        public SKColor? Color { get; set; } = SKColors.Black;
        /// <summary>
        /// LineMode and LineSize are nullable with no initializer, so they start as null.
        /// </summary>
        public LineMode? LineMode { get; set; }
        public float? LineSize { get; set; }
        public bool OnlyFirstAndLast { get; set; }
        public bool UseDashEffect { get; set; }
        public bool ShowOnlyCheckpoints { get; set; }
        public bool DrawLineAreaProjection { get; set; }
    }
}
