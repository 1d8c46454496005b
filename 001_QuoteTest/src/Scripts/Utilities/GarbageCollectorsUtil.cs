using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Utilities
{
    public class GarbageCollectorsUtil
    {
        /// <summary>
        /// Runs the garbage collectors at once, on the calling thread.
        /// </summary>
        public static void Clean()
        {
            GC.Collect(0);
            GC.Collect(1);
        }

        /// <summary>
        /// Runs the garbage collectors after a 10 ms delay on the UI thread.
        /// </summary>
        public static void CleanAllOnMainThread()
        {
            // Not awaited, so callers return before the collection runs. Only generations 0 and 1
            // are collected.
            Device.InvokeOnMainThreadAsync(async () =>
            {
                await Task.Delay(10);
                GC.Collect(0);
                GC.Collect(1);
            });
        }
    }
}
