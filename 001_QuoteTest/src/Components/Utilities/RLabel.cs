/*
 * Adds a two-way bindable AutoSize flag to Label, stored through GetValue and SetValue on
 * AutoSizeProperty.
 */
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities
{
    public class RLabel:Label
    {
        public bool AutoSize { get { return (bool)GetValue(AutoSizeProperty); } set { SetValue(AutoSizeProperty, value); } }

        public static readonly BindableProperty AutoSizeProperty =
            BindableProperty.Create(nameof(AutoSize),typeof(bool), typeof(RLabel), null, BindingMode.TwoWay);
    }
}
