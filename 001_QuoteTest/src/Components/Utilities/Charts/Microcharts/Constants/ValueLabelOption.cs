/*
 * Chooses where a chart's value labels go: relative to the chart, relative to the element, or not
 * at all.
 */
namespace QuoteTest.Components.Utilities.Charts.Microcharts.Constants
{
    public enum ValueLabelOption
    {
        TopOfChart,
        TopOfElement,
        OverElement,
        None
    }
}
