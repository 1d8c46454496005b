/*
 * Shows a popup of actions for one feed post. The constructor decides which buttons appear from
 * whether the post is the user's own, whether the user is an admin, whether the post carries a
 * quote, and what type it is. Each tap handler works on the stored post and hands it to a model or
 * utility, and most handlers close the popup first. Delete goes through a confirmation dialog
 * before anything is removed.
 */
using QuoteTest.Scripts.Utilities.Share;
using System;
using System.Threading.Tasks;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Components.Popups.Quotes;
using QuoteTest.Components.Quotes;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Animations;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models.Progression;
using Color = System.Drawing.Color;
using QuoteTest.Scripts.Messages.Feed;
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Utilities.Notifications;

namespace QuoteTest.Components.Popups.Feed
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FeedPostOptionsPopup: RPopup
	{
		/// <summary>
		/// Set once in the constructor and read by every handler.
		/// </summary>
		private FeedPostWrapper feedPostWrapper;
        
		public FeedPostOptionsPopup(FeedPostWrapper feedPostWrapper)
		{
			InitializeComponent();

			this.feedPostWrapper = feedPostWrapper;
            
			var isMine = feedPostWrapper.IsMine;

			this.BtnSave.IsVisible = !isMine;
			if (!isMine)
			{
				// The label follows the current saved state, which the save handler then flips.
				BtnSave.Text = FeedModel.Instance.IsSaved(feedPostWrapper) ? "Unsave" : "Save";
			}
            
			// Admins also get delete on posts by other users.
			this.BtnDelete.IsVisible = isMine || UserModel.Instance.IsAdmin;
			this.BtnPreviewQuote.IsVisible = feedPostWrapper.quote != null;
			this.BtnAddToPlaylist.IsVisible = feedPostWrapper.quote != null;
			// Only public quote posts by other users, or by users they follow, can be adopted as
			// principles.
			this.BtnAddAsPrinciple.IsVisible = !isMine &&
			                                   (feedPostWrapper.PostType == FeedPostTypes.QuotesPublicByUser ||
			                                    feedPostWrapper.PostType == FeedPostTypes.QuotesPublicByFollowed);
            
			// Called after every button's visibility is set.
			this.MoreOptionsHolder.UpdateSeparator();
		}

		public static Task Show(FeedPostWrapper feedPostWrapper)
		{
			var p = new FeedPostOptionsPopup(feedPostWrapper);
			return PopupManager.PushModalAsync(p, true);
		}

		private void BtnDelete_OnTapped(object sender, EventArgs e)
		{
			UserDialogs.Instance.Confirm(new ConfirmConfig()
			{
				OkText = "Yes",
				CancelText = "Not Really",
				Title = "Are you sure that you want to delete this post?",
				OnAction = OnConfirmedToDeletePrinciple
			});
		}

		private async void BtnSave_OnTapped(object sender, EventArgs e)
		{
			// Disabling the button stops a second tap from toggling the state again while the save
			// is awaited.
			BtnSave.IsEnabled = false;
			// Passing the negation toggles the state: a saved post is unsaved, an unsaved one is
			// saved.
			await FeedModel.Instance.SavePost(feedPostWrapper, !FeedModel.Instance.IsSaved(feedPostWrapper));
			await PopupManager.RemovePageAsync(this, removeWithAnimation: true);
		}

		private async void BtnAddAsPrinciple_OnTapped(object sender, EventArgs e)
		{
			await AddPrinciplePopup.AddPrincipleWithChoosingList(true, PrinciplesModel.Instance.AllMyPrincipleList, feedPostWrapper.quote);
		}

		private async void BtnClose_Clicked(object sender, System.EventArgs e)
		{
			await PopupManager.RemovePageAsync(this, removeWithAnimation: true);
		}

		private async void OnBtnAddToPlaylistClicked(object sender, EventArgs e)
		{
			// If the feature check fails, the popup stays open and nothing is added.
			if (await ProgressionUtil.CanUseFeature(FeatureId.CreateQuotePlaylist, GoPremiumReason.CreateQuotePlaylist))
			{
				await PopupManager.RemovePageAsync(this, removeWithAnimation: true);
				QuoteViewUtilities.AddToPlaylistClicked(feedPostWrapper.quote, null, null);
			}
		}

		private async void OnConfirmedToDeletePrinciple(bool confirmed)
		{
			if (confirmed)
			{
				// The popup closes before the delete is requested, and the delete itself is not
				// awaited.
				await PopupManager.RemovePageAsync(this, removeWithAnimation: true);
				FeedModel.Instance.DeletePost(feedPostWrapper);
			}
		}

		private async void OnShareClicked(object sender, EventArgs e)
		{
			await PopupManager.RemovePageAsync(this, removeWithAnimation: true);
			// The share text is built from the post only after the popup has closed.
			ShareService.ShareText(feedPostWrapper.GetShareUrlText());
		}

		private async void OnPreviewQuoteClicked(object sender, EventArgs e)
		{
			await PopupManager.RemovePageAsync(this, removeWithAnimation: true);

			if (feedPostWrapper != null && feedPostWrapper.quote != null)
			{
				var quote = await QuotesModel.Instance.GetFullQuote(feedPostWrapper.quote.id);
				// If no full quote comes back, no preview opens, and the popup is already gone.
				if(quote != null)
				{
					await QuotePreviewPopup.Show(quote);
				}
			}
		}
	}
}
