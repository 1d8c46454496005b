/*
 * A plain holder pairing a mood icon with an integer count.
 */
using QuoteTest.Scripts.Messages.AppMechanics;

namespace QuoteTest.Components.Stats.Renderers
{
    public class MoodRankCounterData
    {
        public MoodIcon MoodIcon;
        public int Count;
    }
}
