/*
 * A Picker subclass with a bindable BorderColor property for styles or bindings to set. It
 * defaults to transparent and binds two-way unless the binding says otherwise.
 */
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities
{
    public class CustomPicker : Picker
    {
        public Color BorderColor
        {
            get { return (Color)GetValue(BorderColorProperty); }
            set { SetValue(BorderColorProperty, value); }
        }

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomPicker), Color.Transparent, BindingMode.TwoWay);
    }
}
