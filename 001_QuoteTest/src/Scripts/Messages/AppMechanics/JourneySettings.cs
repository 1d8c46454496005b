/*
 * Journey layout: numbered chapters, each with display data and a list of milestones. Each
 * milestone carries a type, two integer parameters and display texts.
 */
using System.Collections.Generic;

namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public class JourneySettings
    {
        public List<ChapterSettings> chapters;
    }
    
    public class ChapterSettings
    {
        public int number;
        public List<MilestoneSettings> milestones;
        public string name;
        public bool comingSoon;
        public string backgroundColorKey;
    }
    
    public class MilestoneSettings
    {
        public int milestoneNumber;
        public int milestoneType;
        public int firstParameter;
        public int secondParameter;
        public string namePlaceholder;
        public string imageSource;
        public string completionMessage;
    }
}
