/*
 * Renders one decision entry. When bound to an entry, it shows the entry's text, or an italic
 * placeholder if the text is null or empty, together with its creation date. A tap plays a click
 * animation and raises OnClicked with the bound entry.
 */
using System;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.DecisionMaking.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DecisionEntryRenderer : ContentView
    {
        public event EventHandler<DecisionMakingDefinition.DecisionMakingEntry> OnClicked;

        public DecisionEntryRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is DecisionMakingDefinition.DecisionMakingEntry entry)
            {
                DecisionText.Text = entry.decisionText;
                if (string.IsNullOrEmpty(entry.decisionText))
                {
                    DecisionText.Text = "You did not write your decision...";
                    DecisionText.FontAttributes = FontAttributes.Italic;
                }
                else
                {
                    // Clearing italics is needed so that a view rebound from an empty entry to a
                    // filled one does not stay italic.
                    DecisionText.FontAttributes = FontAttributes.None;
                }

                // The Unix timestamp is converted first, then written as full month name,
                // two-digit day and four-digit year.
                DateLabel.Text = string.Format("{0:MMMM dd, yyyy}", 
                    TimeUtil.UnixTimeStampToDateTime(entry.createdTimestamp));
            }
        }

        private void OnTapped(object sender, EventArgs e)
        {
            AnimationUtils.ButtonClickAnimation(this);
            // The entry argument is null when the context is not a DecisionMakingEntry.
            OnClicked?.Invoke(this, BindingContext as DecisionMakingDefinition.DecisionMakingEntry);
        }
    }
}
