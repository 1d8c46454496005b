/*
 * Builds a row of step indicators, one per carousel step, and colors them by progress through
 * dynamic resource keys, so theme changes recolor them. Initialize creates the views in the shape
 * chosen by IndicatorType and marks step 0 as current. SetCurrent recolors the whole row whenever
 * the current step changes.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Utilities.NonScrollableCarousel
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarouselIndicators : ContentView
    {
        public CarouselIndicators()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Read for each view while Initialize runs, so it must be set first; any value other than
        /// Rectangle produces dots.
        /// </summary>
        public IndicatorType IndicatorType { get; set; }

        public void Initialize(int stepCount)
        {
            var items = new List<View>();
            for (int i = 0; i < stepCount; i++)
            {
                var indicator = CreateViewByType();
                indicator.SetDynamicResource(BackgroundColorProperty, "GrayBackgroundColor");
                items.Add(indicator);
            }
            MainHolder.Children.AddHorizontal(items);
            // The new indicators all start gray; this paints the first one as current.
            SetCurrent(0);
        }

        private View CreateViewByType()
        {
            switch (IndicatorType)
            {
                case IndicatorType.Dot:
                    return CreateDotTypeView();
                case IndicatorType.Rectangle:
                    return CreateRectangleDotTypeView();
                default:
                    return CreateDotTypeView();
            }
        }

        private View CreateDotTypeView()
        {
            var diameterSize = 8.0;
            var dotFrame = new Frame()
            {
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                BorderColor = Color.Transparent,
                CornerRadius = (float)(diameterSize / 2.0),
                Padding = new Thickness(0)
            };
            return dotFrame;
        }

        private View CreateRectangleDotTypeView()
        {
            var rectangle = new BoxView()
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                CornerRadius = 0,
                HeightRequest = 8.0
            };
            return rectangle;
        }

        private View GetIndicator(int index)
        {
            if (index >= 0 && index < MainHolder.Children.Count)
                return MainHolder.Children[index];

            return null;
        }

        /// <summary>
        /// Steps before index get PageSubTitleColor, the step at index gets ReflectPrimaryVariant,
        /// and later steps get gray. With 4 indicators and index 2, steps 0 and 1 get the subtitle
        /// color, 2 the primary color and 3 gray. A negative index leaves all of them gray, and an
        /// index at or past the count marks every one as passed.
        /// </summary>
        public void SetCurrent(int index)
        {
            for (int i = 0; i < MainHolder.Children.Count; i++)
            {
                var indicator = GetIndicator(i);
                if (i < index)
                {
                    indicator?.SetDynamicResource(BackgroundColorProperty, "PageSubTitleColor");
                }
                else if (i == index)
                {
                    indicator?.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryVariant");
                }
                else
                {
                    indicator?.SetDynamicResource(BackgroundColorProperty, "GrayBackgroundColor");
                }
            }
        }

    }
}
