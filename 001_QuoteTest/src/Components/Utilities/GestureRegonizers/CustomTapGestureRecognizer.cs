/*
 * Gesture recognizer that detects nothing itself. The caller of SendTapped supplies the view and
 * the point. Handlers of Tapped receive that view as sender and the point in CustomTapEventArgs.
 */
using System;
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities.GestureRegonizers
{
    public class CustomTapGestureRecognizer : Element, IGestureRecognizer
    {
        public event EventHandler<CustomTapEventArgs> Tapped;

        public void SendTapped(View view, Point point)
        {
            Tapped?.Invoke(view, new CustomTapEventArgs(point));
        }
    }
    public class CustomTapEventArgs : EventArgs
    {
        public Point Point { get; private set; }

        public CustomTapEventArgs(Point point)
        {
            Point = point;
        }
    }
}
