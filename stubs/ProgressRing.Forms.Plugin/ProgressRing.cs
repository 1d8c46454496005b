// Stand-in of ProgressRingControl.Forms.Plugin.ProgressRing: a ProgressBar-like ring whose Progress can be animated to AnimatedProgress.
using Xamarin.Forms;

namespace ProgressRingControl.Forms.Plugin
{
    public class ProgressRing : View
    {
        public static readonly BindableProperty RingBaseColorProperty =
            BindableProperty.Create(nameof(RingBaseColor), typeof(Color), typeof(ProgressRing), Color.Gray);

        public static readonly BindableProperty RingProgressColorProperty =
            BindableProperty.Create(nameof(RingProgressColor), typeof(Color), typeof(ProgressRing), Color.Accent);

        /// <summary>
        /// This is a plain property here, unlike the plugin's bindable Progress, so XAML bindings
        /// to it do not work and setting it raises no PropertyChanged.
        /// </summary>
        public double Progress { get; set; }

        public Color RingBaseColor
        {
            get => (Color)GetValue(RingBaseColorProperty);
            set => SetValue(RingBaseColorProperty, value);
        }

        public Color RingProgressColor
        {
            get => (Color)GetValue(RingProgressColorProperty);
            set => SetValue(RingProgressColorProperty, value);
        }

        public double RingThickness { get; set; } = 5;

        public double AnimatedProgress { get; set; }

        public uint AnimationLength { get; set; } = 800;

        public Easing AnimationEasing { get; set; } = Easing.CubicIn;

        public void StartProgressToAnimation()
        {
            this.Animate(nameof(Progress), v => Progress = v, Progress, AnimatedProgress, 16, AnimationLength, AnimationEasing);
        }
    }
}
