/*
 * Shows a list of playlists in a modal popup whose content is scaled to fit the screen width.
 * Callers use the static Show method, which builds the page on the main thread and pushes it
 * through PopupManager. The close button removes the same page through PopupManager.
 */
using Rg.Plugins.Popup.Pages;
using QuoteTest.Scripts.Models.Playlists;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Models;

using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Popups.Playlists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimilarPlaylistsPopup : PopupPage
    {
        public SimilarPlaylistsPopup(List<PlaylistWrapper> playlists)
        {
            InitializeComponent();
            List.ItemsSource = playlists;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);

            // Children are laid out at the fixed design width instead of the real width, and
            // MainContent is then scaled by the factor computed from the real width, so the popup
            // keeps its designed proportions on any screen.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

            MainContent.Scale = scale;
        }
        #region Event Handlers

        /// <summary>
        /// The handler is async void because event handlers must return void.
        /// </summary>
        public async void OnBtnCloseClicked(object sender, EventArgs e) => await PopupManager.RemovePageAsync(this, true);
        #endregion

        #region Static Functions

        public static Task Show(List<PlaylistWrapper> playlists)
        {
            // The page is built and pushed on the main thread; the returned task completes once the
            // push has finished.
            return Device.InvokeOnMainThreadAsync(() => PopupManager.PushModalAsync(new SimilarPlaylistsPopup(playlists), true));
        }
        #endregion
    }
}
