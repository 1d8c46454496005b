/*
 * Subscribes to the chart's Invalidated event on construction and forwards each event to
 * onInvalidate with the target, which is held only through a WeakReference. Once the target has
 * been collected, the next event unsubscribes the handler, so the chart no longer reaches it;
 * Dispose does the same unsubscription on demand.
 */
using System;

namespace QuoteTest.Components.Utilities.Charts.Microcharts
{
    /// <summary>
    /// Calls back a view when its chart asks for a repaint, without keeping the view alive.
    /// </summary>
    public class InvalidatedWeakEventHandler<TTarget> : IDisposable
        where TTarget : class
    {
        private readonly Chart source;
        private readonly WeakReference<TTarget> target;
        private readonly Action<TTarget> onInvalidate;

        public InvalidatedWeakEventHandler(Chart source, TTarget target, Action<TTarget> onInvalidate)
        {
            this.source = source;
            this.target = new WeakReference<TTarget>(target);
            this.onInvalidate = onInvalidate;
            source.Invalidated += OnInvalidated;
        }

        private void OnInvalidated(object sender, EventArgs e)
        {
            if (target.TryGetTarget(out TTarget view))
            {
                onInvalidate(view);
            }
            else
            {
                Dispose();
            }
        }

        public void Dispose()
        {
            source.Invalidated -= OnInvalidated;
        }
    }
}
