/*
 * Chooses a data template for each journal list item by testing the item's runtime type against
 * seven types in turn and returning the matching template property. The templates are assigned by
 * whoever creates the selector. Anything unmatched, including null, gets the principle reflection
 * template.
 */
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Journal;
using QuoteTest.Scripts.Models.Journey;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Models.Principles;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Journal
{
    public class JournalEntryDataSelector : DataTemplateSelector
    {
        public DataTemplate PrincipleReflectionTemplate { get; set; }
        public DataTemplate DateSeparatorTemplate { get; set; }
        public DataTemplate MoodEntryTemplate { get; set; }
        public DataTemplate AttachedQuoteEntry { get; set; }
        public DataTemplate HabitNoteEntry { get; set; }
        public DataTemplate JourneyMilestoneEntry { get; set; }
        public DataTemplate HabitLevelUpEntry { get; set; }

        /// <summary>
        /// The first matching type check wins, so the order of checks only matters for an item that
        /// matches more than one of these types.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is AttachedQuoteReflection)
            {
                return AttachedQuoteEntry;
            }
            
            if (item is PrincipleReflectionWrapper)
            {
                return PrincipleReflectionTemplate;
            }
            
            if (item is HabitNoteWrapper)
            {
                return HabitNoteEntry;
            }
            
            if (item is JournalDateSeparatorEntry)
            {
                return DateSeparatorTemplate;
            }
            
            if (item is MoodEntryWrapper)
            {
                return MoodEntryTemplate;
            }
            
            if (item is JourneyMilestoneWrapper)
            {
                return JourneyMilestoneEntry;
            }

            if (item is HabitLevelUpMilestoneWrapper)
            {
                return HabitLevelUpEntry;
            }

            // Null items and unknown types land here, and so do principle reflections; if this
            // property was never assigned, the result is null.
            return PrincipleReflectionTemplate;
        }
    }
}
