/*
 * Imports Kindle highlights by loading the Amazon notebook page in a web view, reading the book
 * element ids from its HTML, then opening each book in turn and scraping its highlights into
 * playlists. Navigation events fill bookIds. ParseOneBook then walks those ids by index, one call
 * per book, and adds each non-empty result to createdPlaylists. After the last id it hands the
 * collected playlists to a preview popup.
 */
using System;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Pages;
using System.Collections.Generic;
using HtmlAgilityPack;
using Newtonsoft.Json;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class KindleImportPopup:PopupPage
	{
        private List<string> bookIds = new List<string>();
        private List<PlaylistWrapper> createdPlaylists = new List<PlaylistWrapper>();
		public KindleImportPopup ()
		{
			InitializeComponent ();

            var source = new HtmlWebViewSource();
            source.Html = QuoteTest.Scripts.Utilities.FilesUtil.ReadAllText("index.html");
            webView.Navigated += navigatedUrl;
            webView.Source = "https://read.amazon.com/notebook";
        }

        private async void navigatedUrl(object sender, WebNavigatedEventArgs e)
        {
            // Account pages are sent back to the notebook, so the scrape restarts there.
            if (e.Url.Contains("account.amazon.com"))
            {
                webView.Source = "https://read.amazon.com/notebook";
                return;
            } 
            // Pages on other hosts are ignored, so only the notebook page is parsed.
            if(!e.Url.StartsWith("https://read.amazon.com", StringComparison.Ordinal))
            {
                return;
            }
            var domain = await webView.EvaluateJavaScriptAsync("window.location.hostname;");

            var result = await webView.EvaluateJavaScriptAsync("document.documentElement.outerHTML;");
            // The script result is unescaped before parsing because EvaluateJavaScriptAsync
            // returns it as an escaped string.
            var nodes = KindleExportUtil.GetBookNodes(Regex.Unescape(result));

            foreach (var node in nodes)
            {
                foreach (var attribute in node.Attributes)
                {
                    if ("id".Equals(attribute.Name))
                    {
                        bookIds.Add(attribute.Value);
                    }
                }
            }

            if (bookIds.Count > 0)
            {
                ProgressGroup.IsVisible = true;
                ParseOneBook(0);
            }
        }

        private async void ParseOneBook(int index)
        {
            // Past the last id, progress is hidden and the gathered playlists are shown for
            // preview.
            if (index >= bookIds.Count)
            {
                progressText.Text = "Finished!";
                ProgressGroup.IsVisible = false;
                await PopupManager.PushModalAsync(new KindlePlaylistsPreviewPopup(createdPlaylists));
                return;
            }

            progressText.Text = "Importing " + (index+1) + "/" + bookIds.Count;
            

            // Backslashes are escaped before quotes so the id fits in a single-quoted JavaScript
            // literal; for example, a'b becomes a\'b.
            var safeId = (bookIds[index] ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
            // Clicking the element's first grandchild loads that book's highlights into the page.
            var toRun = "document.getElementById('" + safeId + "').childNodes[0].childNodes[0].click();";
            await webView.EvaluateJavaScriptAsync(toRun);

            await System.Threading.Tasks.Task.Delay(200);
            var style = "window.getComputedStyle(document.querySelector('#kp-notebook-spinner')).display;";
            // Polls the spinner up to 100 times, 100 ms apart, which is about 10 seconds. After
            // that it scrapes whatever is loaded.
            for(var i = 0; i < 100; i++)
            {
                if(await webView.EvaluateJavaScriptAsync(style) == "none")
                {
                    break;
                }
                await System.Threading.Tasks.Task.Delay(100);
            }
            var result = await webView.EvaluateJavaScriptAsync("document.documentElement.outerHTML;");
            var playlistWrapper = KindleExportUtil.GetHighlightsFromBook(Regex.Unescape(result));
            // Books that yield no quotes are left out of the preview.
            if(playlistWrapper != null && playlistWrapper.Quotes.Count > 0)
            {
                createdPlaylists.Add(playlistWrapper);
            }

            // The next book starts only after this one is scraped, so clicks never overlap.
            ParseOneBook(index + 1);

        }

        private void BtnBackClicked(object sender, EventArgs eventArgs)
        {
            Application.Current.MainPage.Navigation.PopModalAsync();
        }
    }
}
