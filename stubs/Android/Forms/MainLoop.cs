// Stand-in of the Android host: the main thread's looper, which Forms' BeginInvokeOnMainThread, timers,
// the animation ticker and awaited continuations post onto. The device (or a test) pumps it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Xamarin.Forms.Platform.Android
{
    public static class MainLoop
    {
        static readonly object gate = new object();
        static readonly List<(long due, long seq, Action action)> queue = new List<(long, long, Action)>();
        static readonly AutoResetEvent posted = new AutoResetEvent(false);
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static long seq;
        static long process;

        public static Thread Thread { get; private set; }

        public static bool IsMainThread => Thread == System.Threading.Thread.CurrentThread;

        /// <summary>
        /// Exceptions thrown by posted work; a phone would crash, here they are printed and kept.
        /// </summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        /// <summary>
        /// Makes the calling thread the main thread, with a synchronization context that posts here.
        /// </summary>
        public static void Attach()
        {
            Thread = System.Threading.Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LoopContext());
        }

        /// <summary>
        /// A new process of the app: continuations of tasks that the one before awaited (posted through its context) never run.
        /// </summary>
        public static void NewProcess() => process++;

        /// <summary>
        /// Runs after each batch of work, as a phone draws a frame: the device lays out its pages here.
        /// </summary>
        public static Action Frame { get; set; }

        public static void Post(Action action) => Post(action, TimeSpan.Zero);

        public static void Post(Action action, TimeSpan delay)
        {
            lock (gate)
                queue.Add((clock.ElapsedMilliseconds + (long)delay.TotalMilliseconds, seq++, action));
            posted.Set();
        }

        /// <summary>
        /// Runs everything that is due now, including work those actions post without delay.
        /// </summary>
        public static int RunPending()
        {
            var count = 0;
            while (TryTake(out var action))
            {
                count++;
                Run(action);
            }
            if (count > 0 && Frame != null)
                Run(Frame);
            return count;
        }

        /// <summary>
        /// Runs the loop for the given seconds; with idleSeconds it returns early once nothing ran for that long.
        /// </summary>
        public static void Pump(double seconds, double idleSeconds = double.PositiveInfinity)
        {
            var end = clock.ElapsedMilliseconds + (long)(seconds * 1000);
            var lastWork = clock.ElapsedMilliseconds;
            while (true)
            {
                if (RunPending() > 0)
                    lastWork = clock.ElapsedMilliseconds;
                var now = clock.ElapsedMilliseconds;
                if (now >= end || now - lastWork >= idleSeconds * 1000)
                    return;
                long next;
                lock (gate)
                {
                    next = end;
                    foreach (var item in queue)
                        next = Math.Min(next, item.due);
                }
                if (next > now)
                    posted.WaitOne((int)Math.Min(next - now, 50));
            }
        }

        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Errors.Add(e);
                Console.Error.WriteLine("[main thread] " + e);
            }
        }

        static bool TryTake(out Action action)
        {
            lock (gate)
            {
                var now = clock.ElapsedMilliseconds;
                var best = -1;
                for (var i = 0; i < queue.Count; i++)
                {
                    if (queue[i].due <= now && (best < 0 || queue[i].due < queue[best].due
                        || (queue[i].due == queue[best].due && queue[i].seq < queue[best].seq)))
                        best = i;
                }
                action = best < 0 ? null : queue[best].action;
                if (best >= 0)
                    queue.RemoveAt(best);
                return best >= 0;
            }
        }

        class LoopContext : SynchronizationContext
        {
            readonly long born = process;

            public override void Post(SendOrPostCallback d, object state)
            {
                if (born == process)
                    MainLoop.Post(() => d(state));
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (IsMainThread)
                    d(state);
                else
                    Device.InvokeOnMainThreadAsync(() => d(state)).Wait();
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
