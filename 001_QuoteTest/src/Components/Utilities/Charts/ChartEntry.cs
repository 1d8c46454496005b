using System;
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities.Charts
{
    /// <summary>
    /// One value on a chart, with its label, colour and display flags.
    /// </summary>
    public class ChartEntry
    {
        /// <summary>
        /// The number value of this element.
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// The optional label of this element.
        /// </summary>
        public string LabelText { get; set; }

        /// <summary>
        /// The color of this element.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Whether or not this entry will be displayed on the chart.
        /// </summary>
        public bool Ignore { get; set; }

        /// <summary>
        /// Whether or not this entry will be a checkpoint, eg. on the Line Chart
        /// </summary>
        public bool IsCheckPoint { get; set; }

        #region Static Methods

        /// <summary>
        /// Comparison for List.Sort that orders entries from the largest value to the smallest, by
        /// comparing the second entry to the first.
        /// </summary>
        public static int SortByValueDesc(ChartEntry c1, ChartEntry c2) { return c2.Value.CompareTo(c1.Value); }

        #endregion
    }
}
