/*
 * Static helpers for device haptics through Xamarin.Essentials: LongPress plays a click followed
 * by a long-press pattern, and Vibrate runs the default vibration.
 */
using System;
using Xamarin.Essentials;

namespace QuoteTest.Components.Utilities
{
    public class HapticFeedbackUtil
    {
        public static void LongPress()
        {
            // Every exception here is caught and discarded, so callers never see a failure.
            try
            {
                HapticFeedback.Perform(HapticFeedbackType.Click);
                HapticFeedback.Perform(HapticFeedbackType.LongPress);
            }
            catch(FeatureNotSupportedException f)
            {

            }
            catch(Exception ex)
            {

            }
        }

        public static void Vibrate()
        {
            try
            {
                Vibration.Vibrate();
            }
            catch (Exception ex)
            {
                // Unlike LongPress, a failure here is logged and then rethrown to the caller.
                Console.WriteLine(ex);
                throw;
            }
        }
    }
}
