// Stand-in of the Android host: Build (an Android 12 phone), Handler and StrictMode.
using System;
using System.Collections.Generic;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        IceCreamSandwich = 14,
        Lollipop = 21,
        M = 23,
        O = 26,
        S = 31,
    }

    public static class Build
    {
        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.S;
        }
    }

    /// <summary>Posts delayed work onto the main thread (Xamarin.Forms' timer, run by the device's loop).</summary>
    public class Handler : Java.Lang.Object
    {
        readonly List<Action> pending = new List<Action>();

        public bool PostDelayed(Action action, long delayMillis)
        {
            pending.Add(action);
            Xamarin.Forms.Device.StartTimer(TimeSpan.FromMilliseconds(delayMillis), () =>
            {
                if (pending.Remove(action))
                    action();
                return false;
            });
            return true;
        }

        public void RemoveCallbacks(Action action) => pending.RemoveAll(a => a == action);
    }

    public static class StrictMode
    {
        public static void SetVmPolicy(VmPolicy policy)
        {
        }

        public class VmPolicy : Java.Lang.Object
        {
            public class Builder : Java.Lang.Object
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }
}
