/*
 * Bodies for linking quotes to a user principle. Attach returns a success flag and the created
 * reflection, the listing call returns the attached quotes, and delete returns a flag. Each
 * request is keyed by userPrincipleId; attach and delete also need a quoteId.
 */
using System.Collections.Generic;

namespace QuoteTest.Scripts.Messages.Principles
{
    public class AttachToPrincipleRequest
    {
        public static string Url => "/principle/attached_quote/create";
        public long userPrincipleId;
        public long quoteId;
    }

    public class AttachToPrincipleResponse
    {
        public bool success;
        public PrincipleReflectionMsg attachedQuote;
    }

    public class GetAttachedQuotesRequest
    {
        public static string Url => "/principle/attached_quote/get";
        public long userPrincipleId;
    }

    public class GetAttachedQuotesResponse
    {
        public List<Quote> attachedQuotes;
    }

    public class DeleteAttachedQuoteRequest
    {
        public static string Url => "/principle/attached_quote/delete";
        public long userPrincipleId;
        public long quoteId;
    }

    public class DeleteAttachedQuoteResponse
    {
        public bool success;
    }
}
