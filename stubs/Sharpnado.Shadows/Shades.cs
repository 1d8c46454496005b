// Stand-in of Sharpnado.Shadows: the SingleShade resource and the Shadows attached properties (also mapped into the Forms xmlns).
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2014/forms", "Sharpnado.Shades")]

namespace Sharpnado.Shades
{
    public class SingleShade
    {
        public Point Offset { get; set; }

        public Color Color { get; set; } = Color.Black;

        public double Opacity { get; set; } = 0.24;

        public double BlurRadius { get; set; } = 12;
    }

    public static class Shadows
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.CreateAttached("CornerRadius", typeof(int), typeof(Shadows), 0);

        public static int GetCornerRadius(BindableObject view)
        {
            return (int)view.GetValue(CornerRadiusProperty);
        }

        public static void SetCornerRadius(BindableObject view, int value)
        {
            view.SetValue(CornerRadiusProperty, value);
        }
    }
}

namespace Sharpnado.Shadows
{
    /// <summary>
    /// The app imports this namespace and uses nothing from it.
    /// </summary>
    public static class Initializer
    {
    }
}
