/*
 * Wraps a ring progress control and a level label, both named in the XAML, into one reusable view
 * whose bindable properties forward their values onto those two children. LevelColor and
 * LevelFontSize reach the label through their own property-changed callbacks.
 * ProgressBackgroundColor, RingThickness, LevelText and ProgressColor are forwarded by the
 * OnPropertyChanged override instead. StrokeWidth and Progress are not bindable and read and write
 * the ring directly. AnimateProgress moves the ring to a new value with a fixed animation length.
 */
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Utilities
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LevelProgressBar : ContentView
    {
        /// <summary>
        /// Defaults to black; the callback below casts the bindable back to this view and copies
        /// each new value onto the label's text color.
        /// </summary>
        public static readonly BindableProperty LevelColorProperty =
            BindableProperty.Create(nameof(LevelColor), typeof(Color), 
                typeof(LevelProgressBar), Color.Black, BindingMode.TwoWay,
                propertyChanged: OnLevelColorChanged);
        private static void OnLevelColorChanged(BindableObject bindable, object oldVal, object newVal)
        {
            (bindable as LevelProgressBar).LevelLabel.TextColor = (Color)newVal;
        }

        /// <summary>
        /// Defaults to 12.0; each change is copied onto the label's font size by the callback
        /// below.
        /// </summary>
        public static readonly BindableProperty LevelFontSizeProperty =
           BindableProperty.Create(nameof(LevelFontSize), typeof(double),
               typeof(LevelProgressBar), 12.0, BindingMode.TwoWay,
               propertyChanged: OnLevelFontSizerChanged);
        private static void OnLevelFontSizerChanged(BindableObject bindable, object oldVal, object newVal)
        {
            (bindable as LevelProgressBar).LevelLabel.FontSize = (double)newVal;
        }

        /// <summary>
        /// These are plain pass-through properties with no bindable backing, so they cannot be
        /// targets of bindings. StrokeWidth writes the same ring thickness that RingThickness also
        /// sets, so whichever is set last wins.
        /// </summary>
        public double StrokeWidth { get { return ProgressBar.RingThickness; } set { ProgressBar.RingThickness = value; } }
        public double Progress { get { return ProgressBar.Progress; } set { ProgressBar.Progress = value; } }

        public static readonly BindableProperty ProgressBackgroundColorProperty =
          BindableProperty.Create(nameof(ProgressBackgroundColor), typeof(Color),
              typeof(LevelProgressBar), Color.White, BindingMode.TwoWay);
        public Color ProgressBackgroundColor { get { return (Color)GetValue(ProgressBackgroundColorProperty); } set { SetValue(ProgressBackgroundColorProperty, value); } }

        /// <summary>
        /// Reaches the ring's progress color only through the OnPropertyChanged override, when the
        /// value is set.
        /// </summary>
        public static readonly BindableProperty ProgressColorProperty =
          BindableProperty.Create(nameof(ProgressColor), typeof(Color),
              typeof(LevelProgressBar), null, BindingMode.TwoWay);
        public Color ProgressColor { get { return (Color)GetValue(ProgressColorProperty); } set { SetValue(ProgressColorProperty, value); } }

        public static readonly BindableProperty LevelTextProperty =
          BindableProperty.Create(nameof(LevelText), typeof(string),
              typeof(LevelProgressBar), null, BindingMode.TwoWay);
        public Color LevelColor { get { return (Color)GetValue(LevelColorProperty); } set { SetValue(LevelColorProperty, value); } }
        public double LevelFontSize { get { return (double)GetValue(LevelFontSizeProperty); } set { SetValue(LevelFontSizeProperty, value); } }
        public string LevelText { get { return (string)GetValue(LevelTextProperty); } set { SetValue(LevelTextProperty, value); } }

        public static readonly BindableProperty RingThicknessProperty =
         BindableProperty.Create(nameof(RingThickness), typeof(double),
             typeof(LevelProgressBar), 2.0, BindingMode.TwoWay);
        public double RingThickness { get { return (double)GetValue(RingThicknessProperty); } set { SetValue(RingThicknessProperty, value); } }
        public LevelProgressBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The target and a length of 500 are set before the animation starts, so the started
        /// animation uses both; to is the value the ring ends on.
        /// </summary>
        public void AnimateProgress(double to)
        {
            ProgressBar.AnimatedProgress = to;
            ProgressBar.AnimationLength = 500;
            ProgressBar.StartProgressToAnimation();
        }

        /// <summary>
        /// Base runs first so the change notification goes out, then the changed name is matched
        /// against four bindable properties and that one value is copied onto the ring or the
        /// label; any other name does nothing here.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (ProgressBackgroundColorProperty.PropertyName == propertyName)
            {
                ProgressBar.RingBaseColor = ProgressBackgroundColor;
            }
            else if (RingThicknessProperty.PropertyName == propertyName)
            {
                ProgressBar.RingThickness = RingThickness;
            }
            else if (LevelTextProperty.PropertyName == propertyName)
            {
                LevelLabel.Text = LevelText;
            }
            else if (ProgressColorProperty.PropertyName.Equals(propertyName))
            {
                ProgressBar.RingProgressColor = ProgressColor;
            }
        }
    }
}
