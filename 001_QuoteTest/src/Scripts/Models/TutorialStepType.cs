/*
 * Numbers the tutorial steps explicitly from 1 to 19, in declaration order.
 */
namespace QuoteTest.Scripts.Models
{
    public enum TutorialStepType
    {
        /// <summary>
        /// Each explicit value keeps a step's number fixed even if the members are reordered, so
        /// any stored or exchanged step number keeps its meaning.
        /// </summary>
        OpenPlaylist = 1,
        AddToActivePlaylist = 2,
        LikeQuote = 3,
        LibraryActivePlaylist = 4,
        ShowRemindersInSettings = 5,
        AddQuotesPreviewTutorial = 6,
        QuoteRadio = 7,
        ReflectPrincipleTutorial = 8,
        ShowAddPrincipleWidget = 9,
        ShowChallenges = 10,
        ShowLifePrinciplesList = 11,
        ShowFeed = 12,
        CompleteHabit = 13,
        CreateSecondHabit = 14,
        ShowJourney = 15,
        CreateProgressHabit = 16,
        ShowDiscipline = 17,
        CreateMoodPrinciple = 18,
        CreateMoodHabit = 19
    }
}
