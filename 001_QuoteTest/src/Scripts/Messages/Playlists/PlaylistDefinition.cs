/*
 * Pairs request and response bodies for the playlist and author endpoints. Each request exposes
 * its path through a static Url property and carries the user id, plus a playlist id, author or
 * tags where the call needs them. A response returns a playlist, a playlist plus recommendations,
 * or no fields at all.
 */
using System.Collections.Generic;

namespace QuoteTest.Scripts.Messages.Playlists
{
    public class GetPlaylistQuotesRequest
    {
        /// <summary>
        /// Url is static, so it belongs to the type and is not part of a request instance.
        /// </summary>
        public static string Url => "/playlist/get_quotes";
        public long playlistId;
        public long userId;
    }

    public class GetPlaylistQuotesResponse
    {
        public Playlist playlist;
        /// <summary>
        /// A new instance holds an empty list, so a reply built without recommendations can be
        /// iterated without a null check.
        /// </summary>
        public List<Playlist> recommendedPlaylists = new List<Playlist>();
    }

    public class CreateTagPlaylistRequest
    {
        public static string Url => "/playlist/create_tag";
        public long userId;
        public string authorTag;
        /// <summary>
        /// The author and topic tags are plain strings and are sent together in one request.
        /// </summary>
        public string topicTag;
    }

    public class CreateTagPlaylistResponse
    {
        public Playlist createdPlaylist;
    }

    public class SubscribePlaylistRequest
    {
        public static string Url => "/playlist/subscribe";
        public long userId;
        public long playlistId;
        public bool unscubscribe;
    }

    public class SubscribePlaylistResponse
    {
        public Playlist playlist;
    }

    public class CreatePlaylistRequest
    {
        public static string Url => "/playlist/create";
        /// <summary>
        /// Carries a whole Playlist, so its id, quotes and every other field travel with it,
        /// whatever they hold.
        /// </summary>
        public Playlist playlist;
        public long userId;
    }

    public class CreatePlaylistResponse
    {
        public Playlist playlist;
    }


    public class AddQuotesToPlaylistRequest
    {
        public static string Url => "/playlist/add_quote";
        public long playlistId;
        public long userId;
        /// <summary>
        /// Takes a list, so several quotes can be added in one call.
        /// </summary>
        public List<Quote> quotes;
    }

    /// <summary>
    /// Has no fields, so a deserialized reply holds no data.
    /// </summary>
    public class AddQuotesToPlaylistResponse { }


    public class DeleteQuoteFromPlaylistRequest
    {
        public static string Url => "/playlist/delete_quote";
        public long playlistId;
        public long userId;
        public long quoteId;
    }

    public class DeleteQuoteFromPlaylistResponse { }

    public class FollowPlaylistRequest
    {
        public static string Url => "/playlist/follow";
        public long userId;
        public long playlistId;
        public bool unfollow;
    }

    public class FollowPlaylistResponse { }


    public class GetAuthorQuotesRequest
    {
        public static string Url => "/author/get_playlist";
        /// <summary>
        /// Selects by author name as a string rather than by an id.
        /// </summary>
        public string author;
        public long userId;
    }

    public class GetAuthorQuotesResponse
    {
        public Playlist playlist;
        /// <summary>
        /// Same shape as GetPlaylistQuotesResponse, including the empty list that a new instance
        /// starts with.
        /// </summary>
        public List<Playlist> recommendedPlaylists = new List<Playlist>();
    }

    public class DeletePlaylistRequest
    {
        public static string Url => "/playlist/delete";
        public long playlistId;
        public long userId;
    }

    public class DeletePlaylistResponse { }
}
