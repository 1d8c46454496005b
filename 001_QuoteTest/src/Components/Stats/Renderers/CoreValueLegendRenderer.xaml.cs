/*
 * Shows one legend entry: a string binding context becomes the label text, and matching graph
 * data, if any, colors the swatch.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Messages.AppMechanics;
using Xamarin.Essentials;

namespace QuoteTest.Components.Stats.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CoreValueLegendRenderer : ContentView
    {
        public CoreValueLegendRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Null or non-string contexts leave the label and swatch unchanged.
            if (BindingContext is string coreValueName)
            {
                CoreValueName.Text = coreValueName;

                var color = AppMechanics.Instance.coreValueGraphData.GetMasterValueData(coreValueName);
                if (color != null)
                {
                    // A dynamic resource makes the swatch follow later changes to the resource
                    // under colorKey.
                    LegendColor.SetDynamicResource(Grid.BackgroundColorProperty, color.colorKey);
                }
            }
        }
    }
}
