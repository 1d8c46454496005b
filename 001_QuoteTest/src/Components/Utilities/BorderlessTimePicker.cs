/*
 * A TimePicker subclass that adds a plain, non-bindable HasBorder flag.
 */
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities
{
    public class BorderlessTimePicker : TimePicker
    {
        public bool HasBorder { get; set; }
    }
}
