/*
 * Defines the body sent to the login endpoint: account identity and credentials, notification and
 * feature toggles, device details and the registration choices. RegistrationInfo nests the chosen
 * topics, a principle, a habit and a list of PrinciplePack pairs. Each pack ties one principle to
 * its own list of habits.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Messages.Principles;

namespace QuoteTest.Scripts.Messages
{
    /// <summary>
    /// Url is a static field, so it is shared by all instances and is not part of any instance's
    /// data.
    /// </summary>
    [System.Serializable]
    public class LoginRequest
    {
        public static string Url = "/login";
        public string username;
        public long userId;
        public string deviceToken;
        public int baseUtcOffset;
        public string email;
        public string password;
        public bool enabledNotifications;
        public bool enabledMoods;
        public bool enabledJourney;
        public bool enabledReflectHabit;
        public bool manuallyCreateMood;
        public RegistrationInfo registrationInfo;
        public LoginDeviceInfo loginDeviceInfo;
    }

    public class LoginDeviceInfo
    {
        public string platform;
        public string version;
        public string model;
        public string name;
        public string manufacturer;
        public string idiom;
        public string deviceType;
        public string buildVersion;
        public string buildNumber;
        /// <summary>
        /// The login time is sent as a separate hour and minute rather than as a timestamp.
        /// </summary>
        public int loginHour;
        public int loginMinute;
    }

    public class RegistrationInfo
    {
        public List<long> chosenTopics;
        public PrincipleMsg addedPrinciple;
        public HabitMsg habit;
        public int ftueTrackingUserIdMod10;
        public string chosenFtueImprovement;
        /// <summary>
        /// Registration time uses the same split hour and minute shape as LoginDeviceInfo.
        /// </summary>
        public int registrationHour;
        public int registrationMinute;
        public string ISOLanguageName;
        public string cultureName;
        public bool firstPrincipleMood;
        public bool skippedTutorial;
        /// <summary>
        /// Lists here have no initializer, so they are null unless the sender fills them.
        /// </summary>
        public List<PrinciplePack> principlePacks;
    }

    public class PrinciplePack
    {
        public PrincipleMsg principle;
        public List<HabitMsg> habits;
    }
}
