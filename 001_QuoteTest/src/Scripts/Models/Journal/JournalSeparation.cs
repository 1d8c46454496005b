/*
 * Lists the ways to group journal entries; Days is the only member.
 */
namespace QuoteTest.Scripts.Models.Journal
{
    public enum JournalSeparation
    {
        Days,
    }
}
