/*
 * Queries a MediaWiki API for a page title and returns the page's intro text and thumbnail image
 * URL. The host comes from the QUOTETEST_SERVER environment variable, falling back to Wikipedia.
 * The JSON response is flattened to its leaf tokens, which are matched by path.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using QuoteTest.Scripts.Communication;

namespace QuoteTest.Components.Utilities
{
	public class AuthorUtil
	{
		private static readonly string WikiUri =
			(System.Environment.GetEnvironmentVariable("QUOTETEST_SERVER") ?? "https://en.wikipedia.org") + "/w/api.php?action=query&titles={0}&prop=pageimages|extracts&format=json&pithumbsize=200&explaintext&exintro&redirects=1";

		public static async Task<AuthorInfo> fetchWikiData(string authorInfo)
		{
			var jsonString = await RestService.Instance.SendRequest(
				string.Format(WikiUri, authorInfo.Replace(" ", "_")));
			var jObject = JObject.Parse(jsonString);
			// Tokens with no children, which are the values in the response tree.
			var q = from p in jObject.Descendants()
			        where !p.Any()
			        select p;
			var author = new AuthorInfo();
			// The lambda fills author directly, and a later matching leaf overwrites an earlier
			// one. If no path matches, Url and Extract stay null.
			var props = q.Aggregate(new Dictionary<string, string>(),
			                        (properties, jToken) =>
			                        {
				                        if (jToken.Path.Contains("extract")) author.Extract = jToken.ToString();
				                        if (jToken.Path.Contains("thumbnail.source")) author.Url = jToken.ToString();

				                        return properties;
			                        });

			return author;
		}

		public class AuthorInfo
		{
			public string Url;
			public string Extract;
		}
	}
}
