/*
 * Describes a reflection on a principle and the bodies to create, update and delete one; creating
 * also returns an interest update. A reflection may carry an attached quote plus comment and vote
 * counts.
 */
using QuoteTest.Scripts.Models.Discipline;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Messages.Principles
{
    public class PrincipleReflectionMsg
    {
        public long id;
        public long userPrincipleId;
        public long createdTimestamp;
        public bool reflectionPublic;
        public string description;
        public int numOfComments;
        public int votes;
        public Quote attachedQuote;
        /// <summary>
        /// New instances start with sentiment 2 and reflectionType 1 rather than zero.
        /// </summary>
        public int sentiment = 2;
        public int reflectionType = 1;
    }

    public class ReflectPrincipleRequest
    {
        public static string Url => "/principles/reflect";
        public long principleId;
        public int sentiment;
        public string description;
        public bool reflectionPublic;
        /// <summary>
        /// Unlike the update request, creation carries a sentiment and the autoReflect flag. Update
        /// sends only the text and the visibility.
        /// </summary>
        public bool autoReflect;
    }

    public class ReflectPrincipleResponse
    {
        public PrincipleReflectionMsg reflection;
        /// <summary>
        /// The interest update comes back with the reflection, so one round trip refreshes both.
        /// </summary>
        public Messages.UserInterestDefinition.InterestUpdateResponse interestUpdateResponse;
    }

    public class UpdatePrincipleReflectionRequest
    {
        public static string Url => "/principle/reflection/update";
        public long reflectionId;
        public string description;
        public bool reflectionPublic;
    }

    public class UpdatePrincipleReflectionResponse
    {
        public bool status;
    }

    public class DeleteReflectionRequest
    {
        public static string Url => "/principle/reflection/delete";
        /// <summary>
        /// Deletion needs only the reflection id.
        /// </summary>
        public long reflectionId;
    }

    public class DeleteReflectionResponse
    {
        public bool status;
    }
}
