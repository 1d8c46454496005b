
/*
 * Hosts a Chart on a SkiaSharp canvas. Setting the Chart property swaps the cached chart, repaints
 * once and subscribes through ObserveInvalidate, so the view repaints whenever the chart
 * invalidates. The paint handler draws the chart at the surface's full pixel size, or clears to
 * transparent when no chart is set.
 */
using SkiaSharp;

using SkiaSharp.Views.Forms;

using Xamarin.Forms;



namespace QuoteTest.Components.Utilities.Charts.Microcharts.Forms

{

    public class ChartView : SKCanvasView

    {

        public static readonly BindableProperty ChartProperty =

            BindableProperty.Create(

                nameof(Chart),

                typeof(Chart),

                typeof(ChartView),

                null,

                propertyChanged: OnChartChanged);



        /// <summary>
        /// This subscription is non-null only while chart is non-null, and it is disposed before
        /// another chart is taken.
        /// </summary>
        InvalidatedWeakEventHandler<ChartView> handler;



        Chart? chart;



        public ChartView()

        {

            BackgroundColor = Color.Transparent;

            PaintSurface += OnPaintCanvas;

        }



        public Chart Chart

        {

            get => (Chart)GetValue(ChartProperty);

            set => SetValue(ChartProperty, value);

        }



        static void OnChartChanged(BindableObject d, object oldValue, object value)

        {

            var control = (ChartView)d;



            if (control.chart != null)

            {

                control.handler.Dispose();

                control.handler = null;

            }



            control.chart = value as Chart;

            control.InvalidateSurface();



            if (control.chart != null)

            {

                control.handler = control.chart.ObserveInvalidate(control, v => v.InvalidateSurface());

            }

        }



        void OnPaintCanvas(object sender, SKPaintSurfaceEventArgs e)

        {

            if (chart != null)

            {

                chart.Draw(e.Surface.Canvas, e.Info.Width, e.Info.Height);

            }

            else

            {

                e.Surface.Canvas.Clear(SKColors.Transparent);

            }

        }

    }

}
