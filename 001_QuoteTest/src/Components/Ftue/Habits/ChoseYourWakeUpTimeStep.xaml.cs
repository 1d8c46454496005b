/*
 * Onboarding carousel step where the user picks a wake-up time from tappable time items. Prepare
 * fills the items from the tutorial settings' wake-up times and preselects the first one. Each tap
 * moves the selection and updates selectedTime. BeforeHide then saves that value as the reminder
 * start, and TrackOnEnded adds it to the end-of-step event. Images are assigned in PreloadImages
 * and released, with their memory cache entries invalidated, in AfterHide.
 */
using System;
using System.Collections.Generic;
using FFImageLoading;
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using static FFImageLoading.Forms.CachedImageEvents;
using QuoteTest.Components.Ftue.Habits.Renderers;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.NonScrollableCarousel;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Browser;
using Xamarin.Forms;

namespace QuoteTest.Components.Ftue.Habits
{
    public partial class ChoseYourWakeUpTimeStep : BaseCarouselStep
    {
        public string ImageSource
        {
            get;
            set;
        }

        public string BackgroundImage { get; set; } = "habit_bg_2.png";

        public ChoseYourWakeUpTimeStep()
        {
            InitializeComponent();
        }

        protected override View BtnNextView => BtnNext;

        void BtnNext_Clicked(object sender, EventArgs e)
        {
            Next();
        }

        public override void PreloadImages(int stepIndex)
        {
            base.PreloadImages(stepIndex);
            cachedImage.Source = ImageSource;
            backgroundImage.Source = BackgroundImage;
        }

        public override void Prepare(object context, int stepIndex)
        {
            base.Prepare(context, stepIndex);

            // The loop stops at the shorter of the two lists, so with 5 configured times and 3
            // children only 3 are filled. A child that is not a SelectTimeRenderer is skipped but
            // still uses up its index.
            for (var i = 0; i < AppMechanics.Instance.tutorialSettings.WakeUpTimes.Count && i < TimeHolder.Children.Count; ++i)
            {
                if (TimeHolder.Children[i] is SelectTimeRenderer renderer)
                {
                    renderer.Time = AppMechanics.Instance.tutorialSettings.WakeUpTimes[i].ToTimeSpan();
                    // Index 0 is preselected when it is a renderer, so selectedTime holds a real
                    // time even if the user never taps.
                    if (i == 0)
                    {
                        renderer.Selected = true;
                        selectedTime = renderer.Time.Value;
                    }
                }
            }

        }

        public override void AfterHide(object context)
        {
            base.AfterHide(context);
            // Sources are cleared and the views hidden before the memory cache entries are
            // invalidated, so no view is still showing either image when its entry is dropped.
            cachedImage.Source = null;
            cachedImage.IsVisible = false;
            backgroundImage.Source = null;
            backgroundImage.IsVisible = false;
            ImageService.Instance.InvalidateCacheEntryAsync(ImageSource, CacheType.Memory);
            ImageService.Instance.InvalidateCacheEntryAsync(BackgroundImage, CacheType.Memory);
            GarbageCollectorsUtil.CleanAllOnMainThread();
        }

        void cachedImage_Success(object sender, SuccessEventArgs e)
        {
            _ = Device.InvokeOnMainThreadAsync(() =>
            {
                // The image is shown at 60% of its original pixel size; for example, a 500x400
                // image gets a 300x240 request. The update runs on the main thread because it
                // changes view properties.
                cachedImage.WidthRequest = e.ImageInformation.OriginalWidth * 0.6;
                cachedImage.HeightRequest = e.ImageInformation.OriginalHeight * 0.6;
            });
        }

        /// <summary>
        /// Re-centres the image whenever the holder's width or height changes.
        /// </summary>
        void ImageHolder_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (HeightProperty.PropertyName.Equals(e.PropertyName)
                || WidthProperty.PropertyName.Equals(e.PropertyName))
            {
                UpdateImageTranslation();
            }
        }

        void UpdateImageTranslation()
        {
            // The offset is half the leftover vertical space: with a holder 400 high and a request
            // of 240, TranslationY becomes 80.
            cachedImage.TranslationY = (ImageHolder.Height - cachedImage.HeightRequest) / 2;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Children are laid out at the design width ViewUtility.MadeForWidth and then scaled
            // by the factor computed for the real width. MainHolder is scaled horizontally, while
            // ContentHolder and BottomView are scaled vertically.
            var scale = ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            MainHolder.ScaleX = scale;
            ContentHolder.ScaleY = scale;
            BottomView.ScaleY = scale;
        }

        void SelectTimeRenderer_OnTapped(object sender, EventArgs e)
        {
            if (sender is SelectTimeRenderer renderer)
            {
                // A renderer without a Time still becomes the visible selection, but selectedTime
                // keeps its previous value.
                if (renderer.Time.HasValue)
                    selectedTime = renderer.Time.Value;
                DeselectAllTimeRenderers();
                renderer.Selected = true;
            }
        }

        private void DeselectAllTimeRenderers()
        {
            for (var i = 0; i < TimeHolder.Children.Count; ++i)
            {
                if (TimeHolder.Children[i] is SelectTimeRenderer renderer)
                {
                    renderer.Selected = false;
                }
            }
        }

        /// <summary>
        /// Holds the chosen time and stays at its default of zero until Prepare or a tap sets it.
        /// </summary>
        TimeSpan selectedTime;

        public override void BeforeHide(object ftueData)
        {
            base.BeforeHide(ftueData);
            // Saves the chosen time as the start of daily reminders.
            RemindersModel.Instance.UpdateReflectStartAt(selectedTime);
        }

        public override void TrackOnEnded(Dictionary<string, object> eventParams)
        {
            base.TrackOnEnded(eventParams);
            // Recorded with TimeSpan.ToString, so 7:30 becomes "07:30:00".
            eventParams.Add("ChosenTime", selectedTime.ToString());
        }

        async void OnTermsOfServiceClicked(object sender, EventArgs e)
        {
            await InAppBrowser.OpenUrl(SettingsModel.Instance.DynamicSettings.termsOfServiceUrl);
        }
    }
}
