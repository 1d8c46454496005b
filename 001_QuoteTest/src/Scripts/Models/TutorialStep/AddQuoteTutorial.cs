using QuoteTest.Components.Navigation;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Tutorial;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Models.TutorialStep
{
    /// <summary>
    /// Points at the add-text button of the add quote page, once it has been laid out and no popup
    /// covers it.
    /// </summary>
    public class AddQuoteTutorial : BaseTutorialStep
    {
        private readonly AddQuotePage addQuotePage;

        public AddQuoteTutorial(AddQuotePage addQuotePage) : base(TutorialStepType.AddQuotesPreviewTutorial)
        {
            this.addQuotePage = addQuotePage;
        }

        protected override async void TutorialBodyAsync()
        {
            View target = addQuotePage.AddManualTextHolder;
            await WaitUntilTrue(() => target.Height > 0 && !PopupManager.HasOpenedPopups, 100);
            if (IsDisposed)
            {
                return;
            }

            await TutorialOverlay.ShowHighlight(target.GetScreenFrame(),
                new TooltipData(target, TooltipPosition.Bottom, "Tap here to write down a quote, a note or an excerpt.", "Add your wisdoms"),
                Complete);
        }
    }
}
