/*
 * Defines the quote message with helpers for display and sharing, plus bodies for creating,
 * editing, deleting, fetching, reporting and saving quotes. IsOwned reads the LibraryModel
 * singleton and the share text reads the SettingsModel singleton. Both singletons must be set up
 * before these members are used.
 */
using Newtonsoft.Json;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Utilities.Share;

namespace QuoteTest.Scripts.Messages
{
    public partial class Quote
    {
        public long id;
        public string author;
        public string text;
        public int likes;
        public bool radioEnabled;
        public string authorOccupation;

        /// <summary>
        /// Excluded from JSON and recomputed on each read by asking the library's owned-quotes
        /// collection. It needs LibraryModel.Instance and its Library to exist.
        /// </summary>
        [JsonIgnore]
        public bool IsOwned => LibraryModel.Instance.Library.OwnedQuotes.ContainsQuote(this);

        public string GetAuthorTextStyled()
        {
            // A null or empty author gives an empty string. An author X gives "- X".
            if (string.IsNullOrEmpty(author))
                return "";
            return "- " + author;
        }

        public string GetQuoteTextForShare()
        {
            // Builds the text, a newline, an optional author line, a newline, then the share URL
            // joined to the hashed id. With no author, an empty line remains: "Hi" becomes Hi, two
            // newlines, then the link. A null text adds nothing before the first newline, because
            // C# concatenation treats a null string as empty.
            string result = text;
            result += "\n";
            if (!string.IsNullOrEmpty(author))
                result += "- " + author;
            result += "\n";
            result += SettingsModel.Instance.DynamicSettings.QuoteShareUrl + ShareService.ConvertIdToHash(id);
            return result;
        }
    }

    public class CreateQuoteRequest
    {
        public static string Url => "/quote/create";
        public long userId;
        public Quote quote;
    }

    public class CreateQuoteResponse
    {
        public Quote quote;
    }

    public class EditQuoteResponse
    {
        public Quote quote;
    }

    public class EditQuoteRequest
    {
        public static string Url => "/quote/edit";
        public long userId;
        public Quote quote;
    }

    public class DeleteQuoteResponse
    {
    }

    public class DeleteQuoteRequest
    {
        public static string Url => "/quote/delete";
        public long userId;
        public long quoteId;
    }

    public class GetFullQuoteRequest
    {
        public static string Url => "/quote/get_full";
        public long quoteId;
    }

    public class GetFullQuoteResponse
    {
        public Quote quote;
    }

    public class ReportQuoteRequest
    {
        /// <summary>
        /// This Url is static readonly, so it cannot be reassigned after the type is initialized.
        /// </summary>
        public static readonly string Url = "/quote/report";
        public long quoteId;
    }

    public class ReportQuoteResponse
    {
    }

    public class SaveQuoteRequest
    {
        public static string Url = "/quote/save";
        public long quoteId;
        public long userId;
        /// <summary>
        /// The same endpoint carries a liked flag, and the reply may include an interest update.
        /// </summary>
        public bool liked;
    }

    public class SaveQuoteResponse
    {
        public string status;
        public UserInterestDefinition.InterestUpdateResponse interestUpdateResponse;
    }
}
