/*
 * Carries what the login endpoint returns: a result code in loginStatus, the user, playlists and
 * library, feature flags, principle lists, streak, challenge, mood and journey state, and the
 * follow-up fields documented further down. The three int constants beside loginStatus name result
 * codes 1 to 3.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.Journey;
using QuoteTest.Scripts.Messages.Moods;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Scripts.Messages.UserChallenge;
using QuoteTest.Scripts.Models.Discipline;

namespace QuoteTest.Scripts.Messages
{
    public class LoginResponse
    {
        public User user;
        public int loginStatus;
        /// <summary>
        /// These are constants, so their values are compiled into every piece of code that reads
        /// them. Changing one requires rebuilding all readers.
        /// </summary>
        public const int SuccessfulLogin = 1;
        public const int NeedToRegister = 2;
        public const int SeverError = 3;
        public Playlist likedQuotesPlaylist;
        public Playlist dailyMix;
        public List<long> unlockedPlaylistIds;
        public Library library;
        public FeatureStatus featureStatus;
        public List<EventDefiniton> activeLiveEvents;
        /// <summary>
        /// Starts as an empty list, so a new instance reports no pending steps instead of null.
        /// </summary>
        public List<int> uncompletedTutorialSteps = new List<int>();
        public bool enabledDailyMixPersonalisation;
        public PrincipleListMsg lifePrinciples;
        /// <summary>
        /// Unlike uncompletedTutorialSteps, this and the other lists have no initializer and stay
        /// null until set.
        /// </summary>
        public List<PrincipleListMsg> myPrincipleLists;
        public DailyStreak dailyStreakData;
        public FocusPrincipleMsg focusPrincipleMsg;
        public UserInterestDefinition.UserInterestMsg userInterestMsg;
        public UserChallengeMsg userChallengeMsg;
        public List<PrincipleListMsg> hallOfFame;
        public long unlockContentNextRefreshTimestamp;
        public long claimedDailyExperience;
        public long lastLoginTimestamp;
        public long lastInboxMessageTimestamp;
        public long registrationTimestamp;
        public MoodMsg userMood;
        public JourneyMsg journeyMsg;
        /// <summary>
        /// Fields from several message namespaces are gathered here, so a login reply fills all of
        /// these areas in one round trip.
        /// </summary>
        public DisciplineDefinition.UserDiscipline userDiscipline;
        /// <summary>
        /// Read by App.Login: a playlist and a quote to open after login (0 for none), settings
        /// that replace the dynamic settings, and whether the login page must be shown.
        /// </summary>
        public long requestedPlaylist;
        public long requestedCrush;
        public DynamicSettings.DynamicSettings dynamicSettings;
        public bool shouldLogin;
        public List<string> pages;
    }
}
