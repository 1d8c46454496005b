/*
 * Shows one principle as a card: its title with a font size chosen from the title text, its core
 * value, its level progress, and a background that is either a static PNG or a looping animation.
 * Setting Principle, directly or through BindingContext, runs UpdateView, which fills the texts
 * and picks the background. The background's image or animation id is found by looking up the core
 * value in shared app data, with presence assets as fallback. Both background views are sized from
 * the holder's width, and the static image is then corrected to the loaded file's real aspect
 * ratio. Tapping opens a preview popup and rebuilds the background once it closes.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Platform;
using QuoteTest.Scripts.Utilities;
using Rg.Plugins.Popup.Enums;

namespace QuoteTest.Components.Principles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrincipleComponent : ContentView
    {
        /// <summary>
        /// Changes to both bindable colors are pushed to child controls in OnPropertyChanged, not
        /// through XAML bindings.
        /// </summary>
        public static readonly BindableProperty MainBackgroundColorProperty = BindableProperty.Create("MainBackgroundColor", typeof(Color), typeof(PrincipleComponent), Color.Transparent, BindingMode.OneWay);
        public static readonly BindableProperty LevelProgressBackgroundColorProperty = BindableProperty.Create("LevelProgressBackgroundColor", typeof(Color), typeof(PrincipleComponent), null, BindingMode.OneWay);

        /// <summary>
        /// Height divided by width of the last successfully loaded background image; stays 0 until
        /// the first load succeeds.
        /// </summary>
        private double imageOriginalAspectRatio;
        private PrincipleWrapper principle;

        public bool CustomScaling { get; set; }
        
        public bool FrameHolderVisible { get => FrameHolder.IsVisible; set => FrameHolder.IsVisible = value; }

        public bool ReactOnTapEvents { get; set; } = true;

        public PrincipleComponent()
        {
            InitializeComponent();

            BackgroundImage.Success += OnLoadedBackgroundImage;
            MainHolder.PropertyChanged += MainHolder_PropertyChanged;

            // Before layout, MainHolder.Width is still the Forms default of -1, so real sizes
            // arrive later through MainHolder_PropertyChanged.
            UpdateAnimatedBackgroundSize();
        }

        public Color MainBackgroundColor
        {
            get => (Color) GetValue(MainBackgroundColorProperty);
            set => SetValue(MainBackgroundColorProperty, value);
        }

        public Color LevelProgressBackgroundColor
        {
            get => (Color) GetValue(LevelProgressBackgroundColorProperty);
            set => SetValue(LevelProgressBackgroundColorProperty, value);
        }

        private void MainHolder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only width is watched because every background size here is derived from it.
            if (VisualElement.WidthProperty.PropertyName == e.PropertyName)
            {
                UpdateAnimatedBackgroundSize();
            }
        }

        /// <summary>
        /// Both views get the same size so switching between static and animated backgrounds keeps
        /// the layout steady; for example, width 300 gives height 396.
        /// </summary>
        private void UpdateAnimatedBackgroundSize()
        {
            AnimatedBackgroundImage.WidthRequest = MainHolder.Width;
            AnimatedBackgroundImage.HeightRequest = MainHolder.Width * 1.32;
            
            BackgroundImage.WidthRequest = MainHolder.Width;
            BackgroundImage.HeightRequest = MainHolder.Width * 1.32;
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the view, and unhooks the two handlers
        /// wired in the constructor.
        /// </summary>
        ~PrincipleComponent()
        {
            BackgroundImage.Success -= OnLoadedBackgroundImage;
            MainHolder.PropertyChanged -= MainHolder_PropertyChanged;
        }

        private void OnLoadedBackgroundImage(object sender, CachedImageEvents.SuccessEventArgs e)
        {
            if (e.ImageInformation != null)
            {
                // The cast makes the division floating-point; for example, an 800 by 1056 image
                // gives 1.32.
                imageOriginalAspectRatio = (double) e.ImageInformation.OriginalHeight / e.ImageInformation.OriginalWidth;

                // The resize is queued on the main thread because it changes a view property; the
                // returned task is not awaited.
                Device.InvokeOnMainThreadAsync(ResizeImage);
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (MainBackgroundColorProperty.PropertyName.Equals(propertyName))
            {
                FrameHolder.BackgroundColor = MainBackgroundColor;
            }
            else if (LevelProgressBackgroundColorProperty.PropertyName.Equals(propertyName))
            {
                LevelProgressBar.ProgressBackgroundColor = LevelProgressBackgroundColor;
            }
        }

        private void ResizeImage()
        {
            // Uses the rendered width, so width 300 with a ratio of 1.5 gives 450, replacing the
            // 1.32 estimate until the next width change resets it.
            BackgroundImage.HeightRequest = imageOriginalAspectRatio * BackgroundImage.Width;
        }

        public void ReloadImage()
        {
            BackgroundImage.ReloadImage();
        }

        public PrincipleWrapper Principle
        {
            get => principle;
            set
            {
                // A null value is stored but leaves the previous texts and background on screen.
                principle = value;

                if (principle != null)
                {
                    UpdateView();
                }
            }
        }

        public bool DownsampleBackgroundToViewSize
        {
            get => BackgroundImage.DownsampleToViewSize;
            set => BackgroundImage.DownsampleToViewSize = value;
        }

        /// <summary>
        /// Write-only: false does nothing, so once set to true the corner radius cannot be restored
        /// through this property.
        /// </summary>
        public bool NoCornerRadius
        {
            set
            {
                if (value)
                {
                    FrameHolder.CornerRadius = 0;
                }
            }
        }

        public bool HasShadow
        {
            get => FrameHolder.HasShadow;
            set => FrameHolder.HasShadow = value;
        }

        public Color BorderColor
        {
            get => FrameHolder.BorderColor;
            set => FrameHolder.BorderColor = value;
        }

        public bool AnimatedBackground { get; set; }

        /// <summary>
        /// All three must hold: this instance's flag, the app-wide principle setting and the
        /// platform setting.
        /// </summary>
        public bool AnimatedBackgroundEnabled => AnimatedBackground && AppMechanics.Instance.principleSettings.enabledBackgroundAnimations && PlatformConfiguration.Settings.EnabledBackgroundAnimation();

        /// <summary>
        /// Expects principle to be non-null; the Principle setter only calls it after that check.
        /// </summary>
        private void UpdateView()
        {
            LevelProgressBar.LevelText = principle.GetLevelString();
            LevelProgressBar.Progress = principle.GetLevelProgress();
            PrincipleText.Text = principle.Title;
            UpdateBackgroundImage();
            UpdateTextSize();

            CoreValue.Text = principle.CoreValue;
        }
        
        private void UpdateTextSize()
        {
            PrincipleText.FontSize = PrincipleUtil.GetFontSizeBasedOnText(principle.Title);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any context that is not a PrincipleWrapper becomes null through the as cast.
            Principle = BindingContext as PrincipleWrapper;
        }
        
        async void OnComponentTapped(object sender, EventArgs e)
        {
            if (ReactOnTapEvents)
            {
                // The click animation plays before the null check, so taps give feedback even when
                // no principle is set.
                AnimationUtils.ButtonClickAnimation(this);
            
                if (Principle != null)
                {
                    // Waits for the popup to close, then rebuilds the background so it matches the
                    // current animation settings.
                    await PrinciplePreviewPopup.Show(Principle, MoveAnimationOptions.Right);
                    UpdateBackgroundImage();
                }
            }
        }

        private void UpdateBackgroundImage()
        {
            if (AnimatedBackgroundEnabled)
            {
                BackgroundImage.IsVisible = false;
                AnimatedBackgroundImage.IsVisible = true;
                StartBackgroundAnimation();
            }
            else
            {
                AnimatedBackgroundImage.IsVisible = false;
                BackgroundImage.IsVisible = true;

                // The master value supplies the image file name as imageId plus ".png"; with no
                // match the presence background is used.
                var masterValue = AppMechanics.Instance.coreValueGraphData.FindByMasterValueBySubCoreValue(principle.CoreValue);

                if (masterValue != null)
                {
                    BackgroundImage.Source = masterValue.imageId + ".png";
                }
                else
                {
                    BackgroundImage.Source = "principle_bg_presence.png";
                }
            }
        }

        public void StartBackgroundAnimation()
        {
            var masterValue = AppMechanics.Instance.coreValueGraphData.FindByMasterValueBySubCoreValue(principle.CoreValue);
            
            var animationId = "principle_anim_presence";

            if (masterValue != null)
            {
                animationId = masterValue.animationId;
            }
            
            // For example, id "x" becomes "x/x.json"; on Android it is further prefixed to
            // "principle_animations/x/x.json".
            var animationName = animationId + "/" + animationId + ".json";

            if (Device.RuntimePlatform == Device.Android)
            {
                AnimatedBackgroundImage.ImageAssetsFolder = "principle_animations";
                animationName = AnimatedBackgroundImage.ImageAssetsFolder + "/" + animationName;
            }
            
            // A running animation is rewound and stopped first so the restart begins from the
            // start.
            if (AnimatedBackgroundImage.IsPlaying)
            {
                AnimatedBackgroundImage.Progress = 0;
                AnimatedBackgroundImage.IsPlaying = false;
            }
            
            // The source is assigned only when it differs, so replaying the same animation does
            // not reload it.
            if (!animationName.Equals(AnimatedBackgroundImage.Animation))
            {
                AnimatedBackgroundImage.Animation = animationName;
            }
               
            AnimatedBackgroundImage.HardwareAcceleration = true;
            AnimatedBackgroundImage.Loop = true;
            AnimatedBackgroundImage.IsPlaying = true;
            AnimatedBackgroundImage.Play();
        }

        /// <summary>
        /// Only animates the bar; the level label is refreshed separately through UpdateLevelText.
        /// </summary>
        public void AnimateLevelProgress(double toProgress)
        {
            LevelProgressBar.AnimateProgress(toProgress);
        }

        public void UpdateLevelText()
        {
            // Like UpdateView, this reads principle without a null check, so it expects Principle
            // to have been set.
            LevelProgressBar.LevelText = principle.GetLevelString();
        }
    }
}
