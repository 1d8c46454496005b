/*
 * Response with a single status flag from post deletion.
 */
using QuoteTest.Scripts.Models;

namespace QuoteTest.Scripts.Messages.Feed
{
    public class DeletePostResponse
    {
        public bool status;
    }
}
