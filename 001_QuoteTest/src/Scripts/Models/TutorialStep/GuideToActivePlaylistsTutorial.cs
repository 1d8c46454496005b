using QuoteTest.Components.Navigation;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Tutorial;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Models.TutorialStep
{
    /// <summary>
    /// Shows the active playlists of the library page that is on screen, once they have been laid
    /// out and no popup covers them.
    /// </summary>
    public class GuideToActivePlaylistsTutorial : BaseTutorialStep
    {
        public GuideToActivePlaylistsTutorial() : base(TutorialStepType.LibraryActivePlaylist)
        {
        }

        private View Target => ((Application.Current.MainPage as TabbedPage)?.CurrentPage as LibraryPage)?.ActivePlaylistHolder;

        protected override async void TutorialBodyAsync()
        {
            await WaitUntilTrue(() => Target?.Height > 0 && !PopupManager.HasOpenedPopups, 100);
            if (IsDisposed)
            {
                return;
            }

            await TutorialOverlay.ShowHighlight(Target.GetScreenFrame(),
                new TooltipData(Target, TooltipPosition.Bottom, "Your reminders pick their quotes from these playlists.", "Active playlists"),
                Complete);
        }
    }
}
