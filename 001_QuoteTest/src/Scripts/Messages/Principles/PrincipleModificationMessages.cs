/*
 * Holds the bodies for creating, deleting and editing a principle. Only creation returns data, a
 * PrincipleMsg; the delete and edit replies have no fields.
 */
using Xamarin.Forms;

namespace QuoteTest.Scripts.Messages.Principles
{
    public class CreatePrincipleRequest
    {
        public static string Url => "/principles/create_principle";
        public long principleListId;
        public string title;
        public string description;
        public string coreValue;
        public long quoteId;
        /// <summary>
        /// A quote id and a mood flag can be sent together with the new principle.
        /// </summary>
        public bool moodPrinciple;
    }

    public class CreatePrincipleResponse
    {
        public PrincipleMsg principle;
    }

    public class DeletePrincipleRequest
    {
        public static string Url => "/principles/delete";
        public long principleId;
    }

    public class DeletePrincipleResponse { }

    public class EditPrincipleRequest
    {
        public static string Url => "/principles/edit";
        /// <summary>
        /// Edit carries only the title and core value, so no other principle field is sent for a
        /// change.
        /// </summary>
        public long principleId;
        public string title;
        public string coreValue;
    }

    public class EditPrincipleResponse { }
}
