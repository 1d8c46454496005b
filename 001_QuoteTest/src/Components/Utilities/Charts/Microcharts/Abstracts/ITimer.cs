/*
 * Starts a timer that calls a bool-returning step at a given interval.
 */
using System;

namespace QuoteTest.Components.Utilities.Charts.Microcharts.Abstracts
{
    public interface ITimer
    {
        void Start(TimeSpan interval, Func<bool> step);
    }
}
