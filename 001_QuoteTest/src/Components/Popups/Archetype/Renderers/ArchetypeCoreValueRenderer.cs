/*
 * Displays one core-value string in a label, refreshing the text whenever the view's binding
 * context changes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace QuoteTest.Components.Popups.Archetype.Renderers
{
	public partial class ArchetypeCoreValueRenderer : ContentView
	{
		public ArchetypeCoreValueRenderer()
		{
			InitializeComponent();
		}

        #region Binding Context Changed!
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A non-string context yields null through "as", which clears the label instead of
            // throwing.
            var data = BindingContext as string;
            CoreValueLabel.Text = data;
        }
        #endregion
    }
}
