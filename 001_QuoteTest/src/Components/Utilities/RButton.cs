/*
 * Extends Button with two bindable colors for a disabled state, with text defaulting to white and
 * background to gray. Each property-changed callback copies the new bindable value into a plain
 * auto-property of the same name, so the CLR properties hold the last value set through the
 * bindable property. Setting the auto-properties directly does not change the bindable values.
 */
using Xamarin.Forms;
namespace QuoteTest.Components.Utilities
{
    public class RButton : Button
    {
        public RButton()
        {

        }

        public static readonly BindableProperty DisabledTextColorProperty =
            BindableProperty.Create(nameof(DisabledTextColor), typeof(Color),
                typeof(RButton), Color.White, BindingMode.OneWay,
                propertyChanged: DisabledTextColorChanged);



        private static void DisabledTextColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((RButton)bindable).DisabledTextColor = (Color)newValue;
        }




        public static readonly BindableProperty DisabledBackgroundColorProperty =
            BindableProperty.Create(nameof(DisabledBackgroundColor), typeof(Color),
                typeof(RButton), Color.Gray, BindingMode.OneWay,
                propertyChanged: DisabledBackgroundColorChanged);


        private static void DisabledBackgroundColorChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((RButton)bindable).DisabledBackgroundColor = (Color)newValue;
        }
        public Color DisabledBackgroundColor { get; set; }
        public Color DisabledTextColor { get; set; } = Color.White;
    }
}
