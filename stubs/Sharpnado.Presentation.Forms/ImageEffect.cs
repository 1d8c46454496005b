// Stand-in of Sharpnado.Presentation.Forms.Effects.ImageEffect: the tint colour attached to an image.
using Xamarin.Forms;

namespace Sharpnado.Presentation.Forms.Effects
{
    public static class ImageEffect
    {
        /// <summary>
        /// Only stored here; Sharpnado's effect tints the image with it.
        /// </summary>
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(ImageEffect), Color.Default);

        public static Color GetTintColor(BindableObject view)
        {
            return (Color)view.GetValue(TintColorProperty);
        }

        public static void SetTintColor(BindableObject view, Color value)
        {
            view.SetValue(TintColorProperty, value);
        }
    }
}
