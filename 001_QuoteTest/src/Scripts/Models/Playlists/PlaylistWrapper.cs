/*
 * Wraps a playlist message for the UI and converts it both ways: GetWrapper builds a wrapper from
 * a Playlist, ToProto builds a Playlist back, and Update refreshes the description, refresh time
 * and quotes from a newer message. Quotes sit in an ObservableCollection that Add, Remove and
 * ContainsQuote work on, matching by quote id. Computed properties choose cover text, placeholder
 * text and image location by PlaylistType, and ask the shared user, playlists and library models
 * whether the playlist is locked, saved, subscribed or the user's own, so those models must be
 * loaded before they are read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using QuoteTest.Components;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Communication;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms;
using ListExtensions = QuoteTest.Scripts.Utilities.Extensions.ListExtensions;

namespace QuoteTest.Scripts.Models.Playlists
{
    public class PlaylistWrapper
    {
        private string name;
        
        /// <summary>
        /// Quote count as carried by the message; it is copied through GetWrapper and ToProto and
        /// is not derived from Quotes.
        /// </summary>
        public int NumOfQuote;

        private string imageId;

        
        private const string PlaceholderImage = "playlist_placeholder.jpg";

        public long Id { get; private set; }

        public long RefreshTimestamp { get; private set; }

        public ObservableCollection<Quote> Quotes { get; set; }

        public string Name
        { 
            get { return name; }
            set { name = value; }
        }

        public string Author { get; set; }

        public long BookId { get; private set; }

        public PlaylistType Type { get; private set; }

        public string Description { get; private set; }

        public string ShortDescription { get; private set; }
        
        public string WikiLink { get; private set; }
        
        public bool EnabledAuthorRadio { get; private set; }

        public bool IsAuthor => Type == PlaylistType.Author;

        public bool IsBook => Type == PlaylistType.BookPlaylist;

        /// <summary>
        /// True only for a positive Id with at least one quote loaded.
        /// </summary>
        public bool IsSubscribable => Id > 0 && !Quotes.IsNullOrEmpty();

        public long LastTimeUpdated { get; set; }
        
        /// <summary>
        /// Locked only when every condition holds; a null UnlockedPlaylistIds list, a core value
        /// playlist, a user with all features unlocked or an Id of zero or below each leave it
        /// unlocked.
        /// </summary>
        public bool IsLocked => Id > 0 && Type != PlaylistType.CoreValuePlaylist 
                                       && !UserModel.Instance.HasUnlockedAllFeatures
                                       && PlaylistsModel.Instance.UnlockedPlaylistIds != null
                                       && !PlaylistsModel.Instance.UnlockedPlaylistIds.Contains(Id);

        /// <summary>
        /// Unlocked playlists always show all quotes; locked ones follow the user's
        /// ShowQuotesForLockedPlaylists setting.
        /// </summary>
        public bool ShowAllQuotes => IsLocked ? UserModel.Instance.ShowQuotesForLockedPlaylists : true;

        /// <summary>
        /// Book playlists show the author on the cover and the liked playlist a fixed title; other
        /// types show Name.
        /// </summary>
        public string CoverTitle
        {
            get
            {
                switch (Type)
                {
                    case PlaylistType.BookPlaylist:
                        return Author;
                    case PlaylistType.LikedPlaylist:
                        return "Your Favorites";
                    default:
                        return Name;
                }
            }
        }

        public string EmptyListPlaceholderText
        {
            get
            {
                switch (Type)
                {
                    case PlaylistType.LikedPlaylist:
                        return "You did not like any quotes.";
                        
                    case PlaylistType.Custom:
                    case PlaylistType.OwnQuotes:
                        return "You did not add any quotes.";
                        
                    default:
                        return "Playlist does not have any quotes.";
                }
            }
        }

        /// <summary>
        /// Each branch returns a string that converts implicitly to an ImageSource, either a server
        /// URL or a bundled file name such as the placeholder.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                switch (Type)
                {
                    case PlaylistType.DailyMix:
                        // Daily mixes use a server image only when imageId contains a slash; any
                        // other non-null id falls back to the bundled daily mix picture.
                        if (imageId == null)
                        {
                            return PlaceholderImage;
                        }
                        
                        if (imageId.Contains("/"))
                        {
                            return RestService.ServerAddress + "/resources/images/" + imageId + ".jpg";
                        }
                        
                        return "dailyMix.jpg";

                    case PlaylistType.BookPlaylist:
                        if (imageId != null)
                        {
                            return RestService.ServerAddress + "/resources/images/books/" + imageId + ".jpg";
                        }
                        return PlaceholderImage;
                        
                    case PlaylistType.AddNew:
                        return "book_preview_add_new.png";

                    case PlaylistType.Author:
                        if (imageId != null)
                        {
                            // An id that already contains http is used as the whole address;
                            // otherwise it is appended to the images path with no .jpg added,
                            // unlike the other types.
                            if (imageId.Contains("http"))
                            {
                                return imageId;
                            }

                            return RestService.ServerAddress + "/resources/images/" + imageId;
                        }
                        return PlaceholderImage;

                    default:
                        if (imageId != null)
                        {
                            return RestService.ServerAddress + "/resources/images/" + imageId + ".jpg";
                        }

                        return PlaceholderImage;
                }
            }
        }

        public bool IsSaved => LibraryModel.Instance.Library.SavedPlaylists.Find(playlist => playlist.Id == Id) != null;

        /// <summary>
        /// Counts the user's own playlists plus the owned quotes, liked quotes and daily mix
        /// playlists; each of those must be non-null when read.
        /// </summary>
        public bool IsMine => LibraryModel.Instance.Library.UserPlaylists.Find(playlist => playlist.Id == Id) != null ||
                              LibraryModel.Instance.Library.OwnedQuotes.Id == Id ||
                              PlaylistsModel.Instance.LikedQuotesPlaylist.Id == Id || 
                              PlaylistsModel.Instance.DailyMix.Id == Id;

        public bool IsSubscribed => LibraryModel.Instance.Library.SubscribedPlaylists.Find(playlist => playlist.Id == Id) != null;

        public bool IsUsersPlaylist => LibraryModel.Instance.Library.UserPlaylists.Find(playlist => playlist.Id == Id) != null;

        public bool HasRefreshTimestamp => RefreshTimestamp > 0;

        public List<PlaylistWrapper> SimilarPlaylists { get; set; }


        /// <summary>
        /// Constructors chain down to the parameterless one; none of them sets Quotes, so members
        /// that walk Quotes need it set through UpdateQuotes first.
        /// </summary>
        public PlaylistWrapper(long id, string name, PlaylistType type, string description) : this(id, name, type)
        {
            Description = description;
        }
        
        public PlaylistWrapper(long id, string name, PlaylistType type) : this()
        {
            Id = id;
            this.name = name;
            Type = type;
        }
        
        public PlaylistWrapper()
        {
        }

        public void Update(string name, string description)
        {
            this.name = name;
            Description = description;
        }

        public void UpdateQuotes(List<Quote> quotes)
        {
            UpdateQuotes(new ObservableCollection<Quote>(quotes));
        }

        public void UpdateQuotes(ObservableCollection<Quote> quotes)
        {
            Quotes = quotes;
        }

        public void Update(Playlist playlist)
        {
            // A null description in the message keeps the current one; RefreshTimestamp is always
            // overwritten.
            if (playlist.description != null && !playlist.description.Equals(Description))
            {
                Description = playlist.description;
            }

            RefreshTimestamp = playlist.refreshTimestamp;
            // Replaces the Quotes collection with a new instance, with a null list becoming an
            // empty one.
            UpdateQuotes(playlist.quotes ?? new List<Quote>());
        }
        
        public bool ContainsQuote(Quote quote)
        {
            var quoteAlreadyAdded = false;
            // Null entries and a null argument never match, so a null quote gives false.
            foreach (var q in Quotes)
            {
                if (q != null && quote != null && q.id.Equals(quote.id))
                {
                    quoteAlreadyAdded = true;
                    break;
                }
            }

            return quoteAlreadyAdded;
        }

        public void Add(Quote quote)
        {
            Quotes.Add(quote);
        }

        public void Remove(Quote quote)
        {
            Quote quoteToRemove = null;
            // Only the first quote with the same id is removed, even when the object passed in is
            // a different instance.
            foreach (var q in Quotes)
            {
                if (q.id == quote.id)
                {
                    quoteToRemove = q;
                    break;
                }
            }

            Quotes.Remove(quoteToRemove);
        }

        public static Playlist ToProto(PlaylistWrapper playlist)
        {
            var proto = new Playlist
            {
                id = playlist.Id,
                type = playlist.Type,
                author = playlist.Author,
                name = playlist.name,
                refreshTimestamp = playlist.RefreshTimestamp,
                quotes = new List<Quote>(),
                numOfQuotes = playlist.NumOfQuote,
                description = playlist.Description,
                imageId = playlist.imageId,
                shortDescription = playlist.ShortDescription,
                wikiLink = playlist.WikiLink,
                lastTimeUpdated = playlist.LastTimeUpdated
            };

            // Quotes are copied into the message's own list, so later changes to the collection do
            // not alter it; a null collection yields an empty list.
            if (playlist.Quotes != null)
            {
                proto.quotes.AddRange(playlist.Quotes);
            }

            return proto;
        }

        public override string ToString()
        {
            return Name;
        }
        
        public static PlaylistWrapper GetWrapper(Playlist playlist)
        {
            // A null message gives null; a null quote list becomes an empty collection, so
            // wrappers built here always have non-null Quotes.
            if (playlist == null)
            {
                return null;
            }

            return new PlaylistWrapper
            {
                Id = playlist.id,
                Type = playlist.type,
                Author = playlist.author,
                name = playlist.name,
                RefreshTimestamp = playlist.refreshTimestamp,
                Quotes = playlist.quotes != null
                    ? new ObservableCollection<Quote>(playlist.quotes)
                    : new ObservableCollection<Quote>(),
                NumOfQuote = playlist.numOfQuotes,
                Description = playlist.description,
                imageId = playlist.imageId,
                ShortDescription = playlist.shortDescription,
                WikiLink = playlist.wikiLink,
                EnabledAuthorRadio = playlist.enabledAuthorRadio,
                LastTimeUpdated = playlist.lastTimeUpdated
            };
        }

        /// <summary>
        /// false sorts before true, so a sort with this comparison puts unlocked playlists first.
        /// </summary>
        public static int compareByLocked(PlaylistWrapper p1, PlaylistWrapper p2)
        {
            return p1.IsLocked.CompareTo(p2.IsLocked);
        }
    }
}
