// Stand-in of PanCardView.Controls.IndicatorsControl and its default styles: one dot per card, the selected one styled apart.
using PanCardView.Controls.Styles;
using Xamarin.Forms;

namespace PanCardView.Controls
{
    public class IndicatorsControl : StackLayout
    {
        public IndicatorsControl()
        {
            Orientation = StackOrientation.Horizontal;
            HorizontalOptions = LayoutOptions.Center;
            VerticalOptions = LayoutOptions.End;
            InputTransparent = true;
        }

        public Style SelectedIndicatorStyle { get; set; } = DefaultIndicatorItemStyles.DefaultSelectedIndicatorItemStyle;

        public Style UnselectedIndicatorStyle { get; set; } = DefaultIndicatorItemStyles.DefaultUnselectedIndicatorItemStyle;

        /// <summary>
        /// Dots are rebuilt only when CardsView calls Update; this stub has no SelectedIndex or
        /// ItemsCount properties, unlike PanCardView's control.
        /// </summary>
        internal void Update(int count, int selectedIndex)
        {
            Children.Clear();
            for (int i = 0; i < count; i++)
            {
                Children.Add(new Frame { Style = i == selectedIndex ? SelectedIndicatorStyle : UnselectedIndicatorStyle });
            }
        }
    }
}

namespace PanCardView.Controls.Styles
{
    public static class DefaultIndicatorItemStyles
    {
        public static Style DefaultSelectedIndicatorItemStyle { get; } = Dot(Color.White);

        public static Style DefaultUnselectedIndicatorItemStyle { get; } = Dot(Color.Transparent);

        private static Style Dot(Color color)
        {
            return new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter { Property = VisualElement.WidthRequestProperty, Value = 10d },
                    new Setter { Property = VisualElement.HeightRequestProperty, Value = 10d },
                    new Setter { Property = Frame.CornerRadiusProperty, Value = 5f },
                    new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0) },
                    new Setter { Property = Frame.HasShadowProperty, Value = false },
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = color },
                    new Setter { Property = Frame.BorderColorProperty, Value = Color.White },
                }
            };
        }
    }
}
