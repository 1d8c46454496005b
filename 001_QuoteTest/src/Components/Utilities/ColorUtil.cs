/*
 * Reads named colours from the running application's resource dictionary. Each property looks up
 * its key on every access and casts the value to Color, and GetFromResources does the same for any
 * key the caller passes in.
 */
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities
{
    public static class ColorUtil
    {
        /// <summary>
        /// This is a field, not a property. It is read once, when the class is first used, so the
        /// resource must exist by then, and later changes to it are not seen.
        /// </summary>
        public static Color DefaultBackgroundColor = (Color)Application.Current.Resources["DefaultBackgroundColor"];
        public static Color PrimaryColor => (Color)Application.Current.Resources["ReflectPrimaryColor"];

        public static Color PrimaryVariant => (Color)Application.Current.Resources["ReflectPrimaryVariant"];

        public static Color SecondaryColor => (Color)Application.Current.Resources["ReflectSecondaryColor"];

        public static Color TertiaryColor => (Color)Application.Current.Resources["ReflectTertiaryColor"];

        public static Color QuadroColor => (Color)Application.Current.Resources["ReflectQuadroColor"];
        public static Color ReflectPrimaryVariantSemiTransparent => (Color)Application.Current.Resources["ReflectPrimaryVariantSemiTransparent"];

        public static Color GetFromResources(string colorKey)
        {
            return (Color)Application.Current.Resources[colorKey];
        }
    }
}
