/*
 * Numbers the five challenge task kinds from 1 to 5.
 */
namespace QuoteTest.Scripts.Messages.AppMechanics
{
    public enum ChallengeTaskType
    {
        Reflect = 1,
        AddNote = 2,
        ShareNote = 3,
        Comment = 4,
        CreatePrinciple = 5,
    }
}
