/*
 * Defines the principle message, including its reflections and habits. Also defines the bodies
 * that ask for recommended principles and for the recommended core values of a given principle
 * text.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.Habits;

namespace QuoteTest.Scripts.Messages.Principles
{
    public class GetRecommendedPrinciplesRequest
    {
        public static string Url => "/principles/get_recommended";
    }

    public class GetRecommendedPrinciplesResponse
    {
        public List<PrincipleMsg> principles;
    }

    public class PrincipleMsg
    {
        /// <summary>
        /// The reflections and habits fields have no initializer, so they are null on a new
        /// instance.
        /// </summary>
        public long id;
        public string title;
        public string coreValue;
        public long userId;
        public long createdTimestamp;
        public long experience;
        public long lastReflectedTime;
        public List<PrincipleReflectionMsg> reflections;
        public List<HabitMsg> habits;
        public int permissions;
    }

    public class GetRecommendedCoreValuesRequest
    {
        public static string Url => "/principles/get_recommended_core_values";
        /// <summary>
        /// The principle is sent as text rather than as an id.
        /// </summary>
        public string principle;
    }

    public class GetRecommendedCoreValueResponse
    {
        /// <summary>
        /// Plain strings, one per recommended core value.
        /// </summary>
        public List<string> result;
    }
}
