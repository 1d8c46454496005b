// Stand-in for Xamarin.Essentials HapticFeedback and Vibration: the device has no motor, so they do nothing.
using System;

namespace Xamarin.Essentials
{
    public enum HapticFeedbackType
    {
        Click,
        LongPress
    }

    public static class HapticFeedback
    {
        public static void Perform(HapticFeedbackType type)
        {
        }
    }

    public static class Vibration
    {
        public static void Vibrate()
        {
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
    }
}
