/*
 * Response with a single status flag from saving.
 */
using QuoteTest.Scripts.Models;

namespace QuoteTest.Scripts.Messages.Feed
{
    public class SavePostResponse
    {
        public bool status;
    }
}
