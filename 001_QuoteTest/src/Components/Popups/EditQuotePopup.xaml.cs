/*
 * Shows a popup for creating or editing a Quote, writing each keystroke straight into that object.
 * The constructor saves the original author and text, and UpdateView fills the inputs and picks
 * labels for create or edit mode. Swiping, tapping the background or pressing back restores the
 * saved values and passes false to the optional callback. The action button saves through
 * LibraryModel and closes the popup. In create mode it then opens the playlist menu with a handler
 * that reports true, plus a success toast.
 */
using System;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EditQuotePopup : PopupPage
	{
		/// <summary>
		/// Chooses the labels in UpdateView and whether CreateQuote or EditQuote runs; the
		/// constructor defaults it to true.
		/// </summary>
		private bool isCreate;
		/// <summary>
		/// Edited in place: each keystroke writes author or text straight into this instance; a
		/// cancelled edit restores the values held when the popup opened.
		/// </summary>
		private Quote quote;
		/// <summary>
		/// Captured once in the constructor, before any typing, so RestoreQuote can undo every
		/// edit.
		/// </summary>
		private string originalAuthor;
		private string originalText;
		Action<bool> callback;

		public EditQuotePopup()
		{
			InitializeComponent();
		}

		public EditQuotePopup(Quote quote, bool isCreate = true, Action<bool> callback = null) : this()
		{
			this.quote = quote;
			originalAuthor = quote.author;
			originalText = quote.text;
			this.callback = callback;
			this.isCreate = isCreate;

			// Lets the quote editor grow in height as its text changes.
			EntryQuote.AutoSize = EditorAutoSizeOption.TextChanges;

			UpdateView();
		}

		private void UpdateView()
		{
			if (isCreate)
			{
				PageTitle.TitleText = "Add Quote";
				BtnAction.Text = "Add Quote";
			}
			else
			{
				PageTitle.TitleText = "Edit Quote";
				BtnAction.Text = "Save";
			}

			EntryAuthor.Text = quote.author;
			EntryQuote.Text = quote.text;

			// Only the quote text gates saving; an empty author is accepted.
			BtnAction.IsEnabled = !string.IsNullOrEmpty(EntryQuote.Text);
		}

		public async void OnSwiped(object sender, EventArgs e)
		{
			RestoreQuote();
			callback?.Invoke(false);

			await PopupManager.PopModalAsync(true);
		}

		public async void OnBtnActionClicked(object sender, EventArgs e)
		{
			if (isCreate)
			{
				await LibraryModel.Instance.CreateQuote(quote);
				// The popup is removed before the playlist menu is pushed, so the menu takes its
				// place on the modal stack.
				await PopupManager.RemovePageAsync(this, true);

				await PopupManager.PushModalAsync(new Components.Popups.Playlists.AddToPlaylistMenu(quote, 
					LibraryModel.Instance.Library.OwnedQuotes, LibraryModel.Instance.Library.UserPlaylists, 
				  added => callback?.Invoke(true)), true);

				await PopupManager.PushModalAsync(Toast.Success("Wisdom is created and added to Your Own Wisdoms Playlist!", null), true);

				UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.CreatedQuote);
			}
			else
			{
				await LibraryModel.Instance.EditQuote(quote);
				await PopupManager.RemovePageAsync(this, true);
				callback?.Invoke(true);
				UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.EditedQuote);
			}
		}

		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			double scale = ViewUtility.CalculateScaleForWidth(width);

			if (Device.RuntimePlatform == Device.iOS)
			{
				Thickness safeInsets = this.On<iOS>().SafeAreaInsets();

				// Centres the fixed-width layout: if width exceeds MadeForWidth by 40, x moves
				// right by 20.
				double dif = width - ViewUtility.MadeForWidth;
				x += dif * 0.5;

				//removing the system paddings
				y += safeInsets.Top;
				height -= safeInsets.Bottom + safeInsets.Top;
			}

			// Children always get MadeForWidth as their width; the scale set below fits them to
			// the real screen.
			base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

			MainContent.ScaleX = scale;
			ContentHolder.ScaleY = scale;
			BtnAction.ScaleY = scale;
		}

		protected override bool OnBackgroundClicked()
		{
			// Restoring before the callback means a listener reading the quote sees the values
			// from when the popup opened.
			RestoreQuote();
			callback?.Invoke(false);

			return base.OnBackgroundClicked();
		}

		protected override bool OnBackButtonPressed()
		{
			RestoreQuote();
			callback?.Invoke(false);

			return base.OnBackButtonPressed();
		}

		private void RestoreQuote()
		{
			quote.author = originalAuthor;
			quote.text = originalText;
		}

		public void OnAuthorTextChanged(object sender, EventArgs e)
		{
			quote.author = EntryAuthor.Text;
		}

		public void OnQuoteTextChanged(object sender, EventArgs e)
		{
			// Recomputed on each change, so clearing the text disables the button again.
			BtnAction.IsEnabled = !string.IsNullOrEmpty(EntryQuote.Text);
			quote.text = EntryQuote.Text;
		}
	}
}
