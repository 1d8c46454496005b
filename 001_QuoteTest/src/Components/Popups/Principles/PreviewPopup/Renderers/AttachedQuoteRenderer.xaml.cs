/*
 * Shows an attached quote in the preview popup. When the binding context changes, or a caller
 * invokes Refresh, it copies the Quote of an AttachedQuoteReflection context onto the inner
 * QuoteComponent. It also re-raises that component's more-options click as its own event.
 */
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models.Principles;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Principles.PreviewPopup.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttachedQuoteRenderer : ContentView, IRefreshableRenderer
    {
        public event EventHandler OnBtnMoreOptionsClickedHandler;

        public AttachedQuoteRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            this.Refresh();
        }

        public void Refresh()
        {
            // Any other context type, including null, leaves the previously shown quote in place.
            if (this.BindingContext is AttachedQuoteReflection quote)
            {
                this.QuoteComponent.Quote = quote.Quote;
            }
        }

        private void QuoteComponent_OnOnBtnMoreOptionsClickedHandler(object sender, EventArgs e)
        {
            // The sender becomes this renderer rather than the inner component, so subscribers can
            // tell which quote was clicked.
            this.OnBtnMoreOptionsClickedHandler?.Invoke(this, e);
        }
    }
}
