/*
 * Enumerates tutorial steps numbered from one, so the default zero matches no step.
 */
using QuoteTest.Scripts.Packages.ReSharperXFGenerator;
using Stormlion.ImageCropper;

namespace QuoteTest.Scripts.Models
{
    public enum TutorialSteps
    {
        OpenPlaylist = 1,
        AddToActivePlaylist,
        LikeQuote,
        LibraryActivePlaylist,
        ShowRemindersInSettings,
        AddQuotesPreviewTutorial,
        /// <summary>
        /// QuoteRadio is 7.
        /// </summary>
        QuoteRadio
    }
}
