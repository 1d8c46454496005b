/*
 * A list cell that shows the quote in its binding context on a white background and re-raises its
 * more-options button click as its own event.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Quotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class QuoteRenderer : ViewCell
    {
        public QuoteRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            Quote.Quote = BindingContext as Scripts.Messages.Quote;
            View.BackgroundColor = Color.White;
        }

        public event System.EventHandler OnBtnMoreOptionsClickedHandler;

        public void OnBtnMoreOptionsClicked(object sender, System.EventArgs e)
        {
            // Passes the cell itself as sender, not the button, so listeners can tell which cell
            // was clicked.
            OnBtnMoreOptionsClickedHandler?.Invoke(this, e);
        }
    }
}
