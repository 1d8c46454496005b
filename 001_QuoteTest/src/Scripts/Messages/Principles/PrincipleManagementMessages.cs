/*
 * Describes a principle list and the bodies for creating, deleting and reading one, plus fetching
 * a collection by master core value. Each request names its path through a static Url. The create,
 * get-data and collection calls return a PrincipleListMsg, while delete returns only a success
 * flag.
 */
using System.Collections.Generic;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Messages.UserChallenge;
using Xamarin.Forms;

namespace QuoteTest.Scripts.Messages.Principles
{
    public class PrincipleListMsg
    {
        public long id;
        public int type;
        public string title;
        public long createdTimestamp;
        public List<PrincipleMsg> principles;
        public string image;
        public bool premium;
        public int unlockLevel;
        /// <summary>
        /// Stored separately from principles, so a count is available even when the principles list
        /// itself is null.
        /// </summary>
        public int numberOfPrinciples;
    }

    public class CreatePrincipleListRequest
    {
        public static string Url => "/principles/list/create";
        /// <summary>
        /// Creation sends only a name, and the reply supplies the id and every other field.
        /// </summary>
        public string name;
    }

    public class CreatePrinciplesListResponse
    {
        public PrincipleListMsg principleList;
    }

    public class DeletePrinciplesListRequest
    {
        public static string Url => "/principles/list/delete";
        public long principleListId;
    }

    public class DeletePrincipleListResponse
    {
        public bool success;
    }

    public class GetPrinciplesListDataRequest
    {
        public static string Url => "/principles/list/get_data";
        public long principleListId;
    }

    public class GetPrinciplesListDataResponse
    {
        public PrincipleListMsg principleList;
    }

    public class GetPrinciplesCollectionRequest
    {
        public static string Url => "/principle/get_collection";
        public string masterCoreValue;
    }

    public class GetPrinciplesCollectionResponse
    {
        /// <summary>
        /// Holds the same path as the request type.
        /// </summary>
        public static string Url => "/principle/get_collection";
        public PrincipleListMsg principleList;
    }
}
