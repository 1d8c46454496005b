using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities
{
    public static class TaskUtil
    {
        public delegate bool TaskCondition();

        /// <summary>
        /// Checks the condition every frequency milliseconds until it holds.
        /// </summary>
        public static async Task WaitUntilTrue(TaskCondition condition, int frequency = 25)
        {
            while (!condition())
            {
                await Task.Delay(frequency);
            }
        }

        /// <summary>
        /// Like WaitUntilTrue, with both conditions read on the main thread; the wait also ends as
        /// soon as the break condition holds.
        /// </summary>
        public static async Task WaitUntilTrueOnMainThread(TaskCondition condition, TaskCondition breakCondition = null, int frequency = 25)
        {
            while (!await Device.InvokeOnMainThreadAsync(() => condition() || (breakCondition != null && breakCondition())))
            {
                await Task.Delay(frequency);
            }
        }

        /// <summary>
        /// Runs the action once on the main thread after the delay.
        /// </summary>
        public static void InvokeOnMainThread(Action action, int delayInMilliseconds)
        {
            Device.StartTimer(TimeSpan.FromMilliseconds(delayInMilliseconds), () =>
            {
                action();
                return false;
            });
        }
    }
}
