/*
 * A settable factory for ITimer instances that creates a DelayTimer unless it is replaced.
 */
using System;

using QuoteTest.Components.Utilities.Charts.Microcharts.Abstracts;



namespace QuoteTest.Components.Utilities.Charts.Microcharts.Helpers

{

    public static class Timer

    {

        public static Func<ITimer> Create { get; set; } = () => new DelayTimer();

    }

}
