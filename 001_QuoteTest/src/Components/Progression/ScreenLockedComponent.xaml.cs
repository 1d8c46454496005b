/*
 * Xamarin.Forms view for a locked feature: it shows the unlocking level and the feature's title
 * and description, and has a heading that is set separately.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Components.Progression
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScreenLockedComponent : ContentView
    {
        public ScreenLockedComponent()
        {
            InitializeComponent();
        }

        public void UpdateView(FeatureUnlockInfo featureUnlockInfo)
        {
            // Looks up the feature details by the unlock record's FeatureId, then uses the
            // two-argument overload; callers that already hold the FeatureInfo can skip this
            // lookup.
            FeatureInfo featureInfo = FeatureInfos.GetFeatureInfoById(featureUnlockInfo.FeatureId);
            UpdateView(featureUnlockInfo, featureInfo);
        }

        public void UpdateView(FeatureUnlockInfo featureUnlockInfo, FeatureInfo featureInfo)
        {
            // The level text comes from the "{0}" template and the unlock level.
            LevelSpan.Text = "Level {0}".SwapPlaceholders(featureUnlockInfo.Level);
            FeatureNameLabel.Text = featureInfo.Title;
            DescriptionLabel.Text = featureInfo.Description;
        }

        public void UpdateTitle(string title)
        {
            Title.Text = title;
        }
    }
}
