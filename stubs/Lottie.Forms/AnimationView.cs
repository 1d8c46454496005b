// Stand-in of Lottie.Forms.AnimationView: a view that holds a Lottie animation file name and its play state.
using Xamarin.Forms;

namespace Lottie.Forms
{
    public class AnimationView : View
    {
        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(string), typeof(AnimationView));

        public string Animation
        {
            get => (string)GetValue(AnimationProperty);
            set => SetValue(AnimationProperty, value);
        }

        public bool AutoPlay { get; set; }

        public bool Loop { get; set; }

        public bool HardwareAcceleration { get; set; }

        public string ImageAssetsFolder { get; set; }

        public bool IsPlaying { get; set; }

        public float Progress { get; set; }

        public float Speed { get; set; } = 1;

        /// <summary>
        /// Play only sets IsPlaying in this stub; nothing is animated, unlike Lottie.
        /// </summary>
        public void Play()
        {
            IsPlaying = true;
        }
    }
}
