/*
 * Pairs the server's dynamic settings with onboarding settings. LoginSettings takes the topic
 * list, topic limit and first quote from the settings response. It adds fixed per-step titles,
 * descriptions and step numbers for the login flow.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.DynamicSettings;
using QuoteTest.Scripts.Messages.Topics;

namespace QuoteTest.Scripts.Models
{
    public class AppSettings
    {
        public DynamicSettings DynamicSettings { get; private set; }
        public LoginSettings LoginSettings { get; private set; }

        public AppSettings(DynamicSettings dynamicSettings, LoginSettings loginSettings)
        {
            DynamicSettings = dynamicSettings;
            LoginSettings = loginSettings;
        }
    }

    public class LoginSettings
    {
        public List<Topic> RegistrationTopics { get; private set; }
        
        public int MaxNumberOfTopics { get; private set; }

        public Quote RegistrationQuote { get; private set; }

        /// <summary>
        /// Both this list and LoginDescriptions hold four entries, one for each of the NumOfSteps
        /// steps.
        /// </summary>
        public readonly List<string> LoginTitles = new List<string>()
        {
            "Welcome",
            "Select Topics",
            "Great!", 
            "Searching for Wisdoms"
        };
        
        public readonly List<string> LoginDescriptions = new List<string>()
        {
            "We are Reflect\nReflect is your ultimate learning and motivating companion.",
            "Select at least 3 topics for Wisdoms that you want to explore.",
            "You are at last step to experience greatest Wisdoms in the world.",
            "Nice to have you!"
        };
        
        public readonly int NumOfSteps = 4;

        public readonly int LoginStartStep = 3;
        /// <summary>
        /// Not assigned anywhere in this class, so it keeps the int default of 0.
        /// </summary>
        public readonly int RegistrationStartStep;
        public readonly int MinNumberOfTopics = 3;

        /// <summary>
        /// Keeps a reference to topicsConfig.topics, not a copy. topicsConfig must not be null,
        /// since its fields are read directly.
        /// </summary>
        public LoginSettings(TopicsConfig topicsConfig, Quote firstQuote)
        {
            RegistrationTopics = topicsConfig.topics;
            RegistrationQuote = firstQuote;
            MaxNumberOfTopics = topicsConfig.maxTopicsToChose;
        }
    }
}
