/*
 * Shows a text entry with an overlaid placeholder label and a clear button, each shown or hidden
 * by whether the entry's text is empty. Each text change refreshes both, then re-raises the change
 * to this view's subscribers.
 */
using QuoteTest.Components.Utilities.Image;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Utilities.Components
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CustomSearchBar : ContentView
	{
		public event EventHandler<TextChangedEventArgs> TextChanged;

		public CustomSearchBar()
		{
			InitializeComponent();
		}

		public string SearchText
		{
			get => SearchEntry.Text;
			set => SearchEntry.Text = value;
		}

		public string PlaceholderText
		{
			get => PlaceholderLabel.Text;
			set => PlaceholderLabel.Text = value;
		}

		private void SearchEntry_TextChanged(object sender, TextChangedEventArgs e)
		{
			UpdatePlaceholderLabel();
			UpdateClearButton();
			// Passes on the entry's own sender rather than this view.
			TextChanged?.Invoke(sender, e); 
		}

		private void UpdatePlaceholderLabel()
		{
			// Apenas atualiza o placeholder com base no conteúdo do SearchEntry
			PlaceholderLabel.IsVisible = string.IsNullOrEmpty(SearchEntry.Text);
		}

		private void UpdateClearButton()
		{
			BtnClear.IsVisible = !string.IsNullOrEmpty(SearchEntry.Text);
		}

		private void OnBtnClearTapped(object sender, EventArgs e)
		{
			AnimationUtils.ButtonClickAnimation(BtnClear);

			// Null counts as empty, so the placeholder returns and the button hides when the
			// change handler runs.
			SearchEntry.Text = null;
		}
	}
}
