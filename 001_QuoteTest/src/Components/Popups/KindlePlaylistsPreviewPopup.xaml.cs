/*
 * Shows the caller's playlist wrappers in a popup list, and the back button pops the top modal
 * page of the app's main page.
 */
using System.Collections.Generic;
using QuoteTest.Components.Popups;
using QuoteTest.Scripts.Models.Playlists;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class KindlePlaylistsPreviewPopup : PopupPage
    {
        public KindlePlaylistsPreviewPopup(List<PlaylistWrapper> playlistWrappers)
        {
            // Must run first so the XAML-defined playlistLists exists before its ItemsSource is
            // set.
            InitializeComponent();
            
            // Add Item Sources
            playlistLists.ItemsSource = playlistWrappers;
        }

        private void BtnBackClicked(object sender, System.EventArgs eventArgs)
		{
			// The task is not awaited, so the handler returns before the pop completes.
			Application.Current.MainPage.Navigation.PopModalAsync();
		}
	}
}
