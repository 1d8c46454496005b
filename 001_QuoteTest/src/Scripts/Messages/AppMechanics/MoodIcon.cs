/*
 * Gives the mood icons the values 1 (Frown) through 5 (Excited).
 */
namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public enum MoodIcon
    {
        Frown = 1,
        Sad = 2,
        Meh = 3,
        Smile = 4,
        Excited = 5
    }
}
