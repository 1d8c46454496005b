/*
 * Plain data holder with public fields and no logic; unset fields stay null or zero.
 */
using Xamarin.Forms;

namespace QuoteTest.Components.Habits
{
    public class LockedInfo
    {
        public string ImageSource;
        public string FeatureName;
        public int NumOfHabitsNeeded;
        public string FeatureDescription;
        public string ImageSourceKey;
    }
}
