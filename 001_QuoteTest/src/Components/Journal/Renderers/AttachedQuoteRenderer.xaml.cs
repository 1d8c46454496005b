/*
 * Displays a quote attached to a journal reflection. When the binding context becomes an
 * AttachedQuoteReflection, it fills the principle, quote and author labels, and a tap opens the
 * principle preview popup focused on that quote.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Models.Principles;
using Rg.Plugins.Popup.Enums;
using QuoteTest.Components.Popups.Principles;

namespace QuoteTest.Components.Journal.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AttachedQuoteRenderer : ContentView
    {
        public AttachedQuoteRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other binding context leaves the labels as they were.
            if (BindingContext is AttachedQuoteReflection quoteReference)
            {
                // Update labels
                PrincipleText.Text = quoteReference.PrincipleWrapper?.Title ?? "";
                QuoteText.Text = quoteReference.Quote.text;
                Author.Text = quoteReference.Quote.author;          
            }
        }

        /// <summary>
        /// The binding context is read again at tap time, so the popup always gets the current
        /// reflection.
        /// </summary>
        private async void OnQuoteTaped(object sender, EventArgs e)
        {
            if (BindingContext is AttachedQuoteReflection quoteReference)
            {
                // The reflection itself goes to the popup along with its principle, so the preview
                // can focus on this quote.
                await PrinciplePreviewPopup.Show(
                    quoteReference.PrincipleWrapper,
                    MoveAnimationOptions.Right,
                    Popups.Principles.PreviewPopup.NoteStatus.FocusOnQuote,
                    quoteReference,
                    true
                );
            }
        }
    }
}
