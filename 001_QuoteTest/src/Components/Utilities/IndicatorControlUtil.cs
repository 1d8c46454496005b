/*
 * Builds a PanCardView indicator control styled in black. Selected indicators get a black fill and
 * border, while unselected ones get only a black border. Both styles are layered on the library's
 * default indicator item styles.
 */
using PanCardView.Controls;
using PanCardView.Controls.Styles;
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities
{
    public static class IndicatorControlUtil
    {
        public static BindableProperty BackgroundColorProperty { get; private set; }

        /// <summary>
        /// Each call creates a new control and new styles, so callers never share one instance.
        /// </summary>
        public static IndicatorsControl Get()
        {
            // Each style is based on the library default, so setters here only add to or override
            // it. Anything not set here, such as the unselected fill, keeps the default value.
            var indicator = new IndicatorsControl()
            {   
                SelectedIndicatorStyle = new Style(typeof(Frame))
                {
                    BasedOn = DefaultIndicatorItemStyles.DefaultSelectedIndicatorItemStyle,
                    Setters =
                    {
                        new Setter() { Property = Frame.BackgroundColorProperty, Value = Color.Black },
                        new Setter() { Property = Frame.BorderColorProperty, Value = Color.Black },
                    },
                },
                UnselectedIndicatorStyle = new Style(typeof(Frame))
                {
                    BasedOn =  DefaultIndicatorItemStyles.DefaultUnselectedIndicatorItemStyle,
                    Setters =
                    {
                        new Setter() { Property = Frame.BorderColorProperty, Value = Color.Black },
                    },
                }
            };

            return indicator;
        }
    }
}
