/*
 * Popup offering two actions: creating a new quote or a new playlist. Quote creation is gated by
 * the library's creation limit. Users without all features unlocked get the premium prompt, and
 * the rest get a toast. When allowed, it opens an editor for a blank quote and then closes itself.
 * Playlist creation checks feature access first, opens an empty playlist editor only when access
 * is granted, and closes in either case.
 */
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Popups.Playlists;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Payments;
using static QuoteTest.Scripts.Payments.GoPremiumReasonsExtensions;

namespace QuoteTest.Components.Popups.Quotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddQuoteOrCollectionPopup : RPopup
    {
        public AddQuoteOrCollectionPopup()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides the base Show and returns the manager's push task so callers can await it.
        /// </summary>
        public static new Task Show()
        {
            return PopupManager.PushModalAsync(new AddQuoteOrCollectionPopup(), true);
        }

        private async void BtnAddQuote_OnClicked(object sender, EventArgs e)
        {
            if (!LibraryModel.Instance.CanCreateQuote)
            {
                if (!UserModel.Instance.HasUnlockedAllFeatures)
                {
                    GoPremiumHelper.ClickedLockedContent(GoPremiumReason.AddQuoteFromCamera);
                }
                else
                {
                    await PopupManager.PushModalAsync(new Toast("You reached maximum number of created wisdoms!", "\uF341", null, null), true);
                }
            }
            else
            {
                await PopupManager.PushModalAsync(new EditQuotePopup(new Quote(), true, null), true);
                // Closes only after the editor push is awaited, so the blank-quote editor is
                // already pushed.
                Close(false);
            }
        }

        private async void BtnAddPlaylist_Clicked(object sender, EventArgs e)
        {
            if (await ProgressionUtil.CanUseFeature(FeatureId.CreateQuotePlaylist, GoPremiumReason.CreateQuotePlaylist))
            {
                await PopupManager.PushModalAsync(new EditPlaylistPopup((PlaylistWrapper)null, (Quote)null, null), true);
            }

            // Runs whether or not the feature check passed, so a denied request still dismisses
            // this popup.
            Close(false);
        }
    }
}
