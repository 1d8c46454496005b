using System.Linq;
using QuoteTest.Components.Navigation;
using QuoteTest.Components.Playlists;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Tutorial;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Models.TutorialStep
{
    /// <summary>
    /// Points the user at the first playlist category on the home page, once it has been laid out
    /// and no popup covers it.
    /// </summary>
    public class OpenPlaylistTutotrial : BaseTutorialStep
    {
        private readonly HomePage homePage;

        public OpenPlaylistTutotrial(HomePage homePage) : base(TutorialStepType.OpenPlaylist)
        {
            this.homePage = homePage;
        }

        private View Target => (homePage.Categories.Children.FirstOrDefault() as CategoryComponent)?.playlistList;

        protected override async void TutorialBodyAsync()
        {
            await WaitUntilTrue(() => Target?.Height > 0 && !PopupManager.HasOpenedPopups, 100);
            if (IsDisposed)
            {
                return;
            }

            await TutorialOverlay.ShowHighlight(Target.GetScreenFrame(),
                new TooltipData(Target, TooltipPosition.Bottom, "Tap on a playlist to open it.", "Playlists"),
                Complete);
        }
    }
}
