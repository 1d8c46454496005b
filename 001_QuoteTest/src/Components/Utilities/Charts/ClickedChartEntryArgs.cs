/*
 * Carries the tapped ChartEntry in a chart click event, with a shared NoChartArgs instance for a
 * click that hits no entry.
 */
using System;
using System.Dynamic;
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities.Charts
{
    public class ClickedChartEntryArgs : EventArgs
    {
        public ChartEntry ChartEntry { get; private set; }

        public ClickedChartEntryArgs(ChartEntry chartEntry)
        {
            ChartEntry = chartEntry;
        }

        public static readonly ClickedChartEntryArgs NoChartArgs = new ClickedChartEntryArgs(null);
    }
}
