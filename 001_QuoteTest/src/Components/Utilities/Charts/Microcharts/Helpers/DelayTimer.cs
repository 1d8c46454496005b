using System;
using System.Threading.Tasks;
using QuoteTest.Components.Utilities.Charts.Microcharts.Abstracts;

namespace QuoteTest.Components.Utilities.Charts.Microcharts.Helpers
{
    /// <summary>
    /// Runs step after every interval until it returns false.
    /// </summary>
    public class DelayTimer : ITimer
    {
        public async void Start(TimeSpan interval, Func<bool> step)
        {
            while (step())
            {
                await Task.Delay(interval);
            }
        }
    }
}
