/*
 * Fills the score and principle labels from a one-principle score whenever the binding context
 * changes. Any other kind of context leaves both labels unchanged.
 */
using QuoteTest.Scripts.Messages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.DecisionMaking.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DecisionEntryAnswer : ContentView
    {
        public DecisionEntryAnswer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is DecisionMakingDefinition.OnePrincipleScore entry)
            {
                // The score is shown in its plain ToString form.
                Score.NumberText = entry.score.ToString();
                PrincipleText.Text = entry.principleText;
            }
        }
    }
}
