// Stand-in of Xamarin.CommunityToolkit.Effects: TouchEffect (a tap runs its Command) and IconTintColorEffect (an icon's tint colour).
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Effects
{
    public class TouchEffect : RoutingEffect
    {
        public static readonly BindableProperty PressedScaleProperty =
            BindableProperty.CreateAttached("PressedScale", typeof(double), typeof(TouchEffect), 1d, propertyChanged: AttachEffect);

        public static readonly BindableProperty CommandProperty =
            BindableProperty.CreateAttached("Command", typeof(ICommand), typeof(TouchEffect), null, propertyChanged: AttachEffect);

        public TouchEffect()
            : base("Xamarin.CommunityToolkit.TouchEffect")
        {
        }

        public static double GetPressedScale(BindableObject view)
        {
            return (double)view.GetValue(PressedScaleProperty);
        }

        public static void SetPressedScale(BindableObject view, double value)
        {
            view.SetValue(PressedScaleProperty, value);
        }

        public static ICommand GetCommand(BindableObject view)
        {
            return (ICommand)view.GetValue(CommandProperty);
        }

        public static void SetCommand(BindableObject view, ICommand value)
        {
            view.SetValue(CommandProperty, value);
        }

        /// <summary>
        /// Setting a touch property puts the effect on the element, as the element then reacts to touch.
        /// </summary>
        private static void AttachEffect(BindableObject bindable, object oldValue, object newValue)
        {
            if (bindable is Element element && !element.Effects.OfType<TouchEffect>().Any())
                element.Effects.Add(new TouchEffect());
        }
    }

    public static class IconTintColorEffect
    {
        /// <summary>
        /// In this stub the colour is only stored: no effect is attached and no icon is tinted,
        /// unlike the toolkit, which tints the icon.
        /// </summary>
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.CreateAttached("TintColor", typeof(Color), typeof(IconTintColorEffect), Color.Default);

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
