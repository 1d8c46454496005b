/*
 * Fills a locked-feature card from a LockedInfo binding context (habit count, name, description,
 * background image), and its button opens the habit-creation type popup.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Popups.Habits.Creating;

namespace QuoteTest.Components.Habits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeatureLockedComponent : ContentView
    {
        public FeatureLockedComponent()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Async void because it is an event handler; the popup is awaited with a null argument.
        /// </summary>
        async void BtnText_OnClicked(object sender, EventArgs e)
        {
            await ChoseHabitCreationTypePopup.Show(null);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // The as cast yields null for any other context type, so the labels and image then
            // keep their previous values.
            var info = this.BindingContext as LockedInfo;

            if (info != null)
            {
                NumHabits.Text = info.NumOfHabitsNeeded.ToString();
                FeatureName.Text = info.FeatureName;

                // A non-empty resource key takes priority and binds dynamically, so the image
                // follows later changes to that resource; otherwise the plain ImageSource is
                // assigned once.
                if (!string.IsNullOrEmpty(info.ImageSourceKey))
                {
                    BackgroundImage.SetDynamicResource(FFImageLoading.Forms.CachedImage.SourceProperty, info.ImageSourceKey);
                }
                else
                {
                    BackgroundImage.Source = info.ImageSource;
                }
                

                FeatureDescription.Text = info.FeatureDescription;
            }
        }

    }
}
