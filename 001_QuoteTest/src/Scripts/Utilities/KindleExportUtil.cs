/*
 * Turns highlight exports into playlist wrappers of quotes. Two HTML helpers load the page text
 * into HtmlAgilityPack and select notebook nodes by XPath. One lists the book entries; the other
 * builds one custom playlist from a single book's title, author and highlight spans. The text
 * parser walks the file line by line as a two-state machine. It alternates between reading a title
 * line and gathering highlight text up to a separator line, and it merges entries with the same
 * title into one wrapper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using HtmlAgilityPack;
using Xamarin.Forms;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Models.Playlists;

namespace QuoteTest.Scripts.Utilities
{
    public class KindleExportUtil
    {
		public static HtmlNodeCollection GetBookNodes(string html)
        {
			HtmlDocument htmlDoc = new HtmlDocument();
			htmlDoc.Load(new MemoryStream(Encoding.UTF8.GetBytes(html)));

			return htmlDoc.DocumentNode.SelectNodes("//div[@class='a-row kp-notebook-library-each-book']");
		}

		public static PlaylistWrapper GetHighlightsFromBook(string html)
        {
			//raw data
			Playlist playlist = new Playlist();
			playlist.type = PlaylistType.Custom;
			HtmlDocument htmlDoc = new HtmlDocument();
			htmlDoc.Load(new MemoryStream(Encoding.UTF8.GetBytes(html)));

			var titleNode = htmlDoc.DocumentNode.SelectSingleNode("//h3[contains(@class, 'kp-notebook-metadata')]");
			if (titleNode != null)
			{
				playlist.name = titleNode.InnerText;
			}

			var authorNode = htmlDoc.DocumentNode.SelectSingleNode("//span[contains(@class, 'p-notebook-metadata')]");
			if (authorNode != null)
			{
				playlist.author = authorNode.InnerText;
			}

			//quotes
			var quoteNode = htmlDoc.DocumentNode.SelectNodes("//div[contains(@class, 'kp-notebook-print-override')]");
			// With no highlight containers the method returns null rather than an empty playlist.
			if(quoteNode == null || quoteNode.Count == 0)
            {
				return null;
            }

			playlist.quotes = new List<Quote>();
			for(int i = 0;i < quoteNode.Count; i++)
            {
				// Containers without a highlight span are skipped, so the quote list can end up
				// shorter than the container count.
				var highlight = quoteNode[i].SelectSingleNode(".//span[@id='highlight']");
				if (highlight == null)
				{
					continue;
				}
				Quote quote = new Quote();
				// Curly opening and closing quote marks are stripped, while straight quotes are
				// kept.
				quote.text = highlight.InnerText.Replace("”","").Replace("“","");
				quote.author = playlist.author;
				playlist.quotes.Add(quote);
			}
			//add to playlist/quote and return!
			return PlaylistWrapper.GetWrapper(playlist);
		}

		public static List<PlaylistWrapper> ParseKindleHighlightsFromFile(string fileContent)
		{
			List<PlaylistWrapper> highlights = new List<PlaylistWrapper>();
			string[] lines = fileContent.Split('\n');

			KindleFileStep step = KindleFileStep.Title;
			string quote = "";
			PlaylistWrapper currentList = null;
			for (int i = 0; i < lines.Length; i++)
			{
				switch (step)
				{
					case KindleFileStep.Title:
						string rawLine = lines[i];
						int start = rawLine.LastIndexOf('(');
						int end = rawLine.LastIndexOf(')');
						string titleProposition = rawLine;
						// If there is no '(' after the first character, the whole line is the
						// title. Otherwise the text before the last '(' is kept, along with any
						// trailing space before it.
						if (start > 0)
						{
							titleProposition = rawLine.Substring(0, start);
						}
						currentList = highlights.Find(p => p.Name.Equals(titleProposition));
						if (currentList == null)
						{
							currentList = new PlaylistWrapper();
							currentList.Name = titleProposition;
							currentList.Quotes = new System.Collections.ObjectModel.ObservableCollection<Quote>();
							highlights.Add(currentList);
						}
						quote = "";
						step = KindleFileStep.Highlight;
						// Skips the two lines after the title, so highlight text is gathered
						// starting from the third line.
						i++;
						i++;
						if (end > 0 && end > 0)
						{
							// For example, 'Book (Doe, Jane; Roe, Sam)' yields 'Doe, Jane; Roe,
							// Sam'. Only the part before ';' is kept, and its comma halves are
							// swapped to ' Jane Doe'.
							string author = rawLine.Substring(start + 1, end - start - 1);
							string[] authors = author.Split(';');
							authors = authors[0].Split(',');
							if (authors.Length > 1)
							{
								author = authors[1] + " " + authors[0];
							}
							currentList.Author = author;
						}
						break;
					case KindleFileStep.Highlight:
						string line = lines[i];
						if (line.Contains("===="))
						{
							if (!string.IsNullOrEmpty(quote))
							{
								Quote q = new Quote();
								q.author = currentList.Author;
								q.text = quote;
								currentList.Add(q);
							}
							step = KindleFileStep.Title;
						}
						else
						{
							// Lines are appended with no separator, so a highlight that spans
							// several lines becomes one joined string.
							quote += line;
						}

						break;
				}

			}
			// Drops titles whose entries all had empty highlight text.
			highlights.RemoveAll(p => p.Quotes.Count == 0);
			return highlights;
		}
	}
}
