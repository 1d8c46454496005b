// Stand-in of the Android host: View (its Touch raised by a dispatched touch), ViewGroup, MotionEvent (one finger) and menu items; calls are accepted.
using System;
using Android.Content;

namespace Android.Views
{
    public class View : Java.Lang.Object
    {
        public View()
            : this(Android.App.Application.Context)
        {
        }

        public View(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }

        public StatusBarVisibility SystemUiVisibility { get; set; }

        public OverScrollMode OverScrollMode { get; set; }

        public event EventHandler<TouchEventArgs> Touch;

        /// <summary>Position on screen in pixels (this stand-in lays views out at their own Left/Top).</summary>
        public void GetLocationOnScreen(int[] location)
        {
            location[0] = Left;
            location[1] = Top;
        }

        /// <summary>A finger on the view: raises Touch, as the view's touch listener gets it.</summary>
        public bool DispatchTouchEvent(MotionEvent e)
        {
            var args = new TouchEventArgs(true, e);
            Touch?.Invoke(this, args);
            return args.Handled;
        }

        /// <summary>This host draws no pixels.</summary>
        public void Draw(Graphics.Canvas canvas)
        {
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom)
        {
        }

        public class TouchEventArgs : EventArgs
        {
            public TouchEventArgs(bool handled, MotionEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }

            public MotionEvent Event { get; }
        }
    }

    public class ViewGroup : View
    {
        public ViewGroup()
        {
        }

        public ViewGroup(Context context)
            : base(context)
        {
        }

        /// <summary>This host lays out no native children.</summary>
        public int ChildCount => 0;

        public View GetChildAt(int index) => null;
    }

    public class MotionEvent : Java.Lang.Object
    {
        readonly float x, y;

        /// <summary>One finger (pointer id 0) at x, y: pixels from the view's top left.</summary>
        public MotionEvent(MotionEventActions action, long downTime, long eventTime, float x = 0, float y = 0)
        {
            Action = action;
            DownTime = downTime;
            EventTime = eventTime;
            this.x = x;
            this.y = y;
        }

        public MotionEventActions Action { get; }
        public MotionEventActions ActionMasked => Action & (MotionEventActions)0xff;
        public long DownTime { get; }
        public long EventTime { get; }
        public int ActionIndex => 0;
        public float GetX(int pointerIndex) => x;
        public float GetY(int pointerIndex) => y;
        public int GetPointerId(int pointerIndex) => pointerIndex;
    }

    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
    }

    public enum OverScrollMode
    {
        Always = 0,
        IfContentScrolls = 1,
        Never = 2,
    }

    public static class ViewConfiguration
    {
        public static int LongPressTimeout => 500;
    }

    public interface IMenuItem
    {
        int ItemId { get; }

        bool IsChecked { get; }
    }
}
