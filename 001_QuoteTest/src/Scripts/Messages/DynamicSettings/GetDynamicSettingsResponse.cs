/*
 * Response bundling dynamic settings, a topics configuration with its topic list and selection
 * limit, and a first quote.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using QuoteTest.Scripts.Messages.Topics;

namespace QuoteTest.Scripts.Messages.DynamicSettings
{
    public class GetDynamicSettingsResponse
    {
        public DynamicSettings settings;
        public TopicsConfig topicsConfig;
        public Quote firstQuote;
    }

    public class TopicsConfig
    {
        public List<Topic> topics;
        public int maxTopicsToChose;
    }
}
