/*
 * Messages for the journey: the full list of milestones, each placed by chapter and milestone
 * number with a completion flag, and a request and reply pair that marks one milestone complete by
 * id.
 */
using System.Collections.Generic;

namespace QuoteTest.Scripts.Messages.Journey
{
    public class JourneyMsg
    {
        public List<JourneyMilestoneMsg> allMilestones;
    }

    public class JourneyMilestoneMsg
    {
        public long id;
        public int type;
        public int firstParam;
        public int secondParam;
        public long lastUpdatedTimestamp;
        public bool completed;
        public int chapterNumber;
        public int milestoneNumber;
    }

    public class MarkJourneyMilestoneCompletedRequest
    {
        /// <summary>
        /// Declared const, unlike the static Url properties elsewhere, so the route is fixed at
        /// compile time.
        /// </summary>
        public const string Url = "/journey/milestone/mark_complete";

        public long id;
    }

    public class MarkJourneyMilestoneCompletedResponse
    {
        /// <summary>
        /// Starts true, so a reply without the field counts as success.
        /// </summary>
        public bool success = true;
    }
}
