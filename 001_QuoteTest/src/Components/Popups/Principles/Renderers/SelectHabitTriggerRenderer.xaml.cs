/*
 * Shows one habit trigger string taken from the binding context. On tap, it switches the frame and
 * label to highlight colours, then raises OnTapped with the trigger text.
 */
using QuoteTest.Components.Utilities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Principles.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectHabitTriggerRenderer : ContentView
    {
        public event EventHandler<string> OnTapped;

        public SelectHabitTriggerRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Non-string contexts leave the label's text unchanged.
            if (this.BindingContext is string trigger)
            {
                this.TriggerLabel.Text = trigger;
            }
        }

        private void Tapped(object sender, EventArgs e)
        {
            // Colours are set as dynamic resource keys, so they follow later changes to those
            // resources.
            this.MainFrame.SetDynamicResource(Frame.BackgroundColorProperty, "ReflectPrimaryVariant");
            this.TriggerLabel.SetDynamicResource(Label.TextColorProperty, "DefaultBackgroundColor");
            // The "as" cast passes null when the context is not a string.
            this.OnTapped?.Invoke(this, this.BindingContext as string);
        }
    }
}
