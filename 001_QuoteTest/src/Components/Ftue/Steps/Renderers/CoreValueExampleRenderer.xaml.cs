/*
 * Content view that displays one core value string in a label declared in its XAML.
 */
using Xamarin.Forms;

namespace QuoteTest.Components.Ftue.Steps.Renderers
{
    public partial class CoreValueExampleRenderer : ContentView
    {
        public CoreValueExampleRenderer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the value only in the label's text, so setting it before InitializeComponent
        /// would fail.
        /// </summary>
        public string CoreValue { get => CoreValueLabel.Text; set => CoreValueLabel.Text = value; }
    }
}
