/*
 * Request body for the stats history endpoint, giving a start and end date, and the response that
 * carries a list of CoreValueStatMsg entries.
 */
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages;
using static QuoteTest.Scripts.Messages.ApplicationDefinition;

namespace QuoteTest.Scripts.Models
{
    public class GetStatHistoryRequest
    {
        public static string Url => "/stats/get_history";
        
        public DateMsg startDate;
        public DateMsg endDate;
    }
    
    public class GetStatHistoryResponse
    {
        public System.Collections.Generic.List<CoreValueStatMsg> history;
    }
}
