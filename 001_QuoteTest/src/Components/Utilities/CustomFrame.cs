/*
 * A Frame subclass with a bindable ShadowColor property for styles or bindings to set. It defaults
 * to black and binds two-way unless the binding says otherwise.
 */
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities
{
    public class CustomFrame : Frame
    {
        public Color ShadowColor
        {
            get { return (Color)GetValue(ShadowColorProperty); }
            set { SetValue(ShadowColorProperty, value); }
        }

        public static readonly BindableProperty ShadowColorProperty = BindableProperty.Create(nameof(ShadowColor), typeof(Color), typeof(CustomFrame), Color.Black, BindingMode.TwoWay);
    }
}
