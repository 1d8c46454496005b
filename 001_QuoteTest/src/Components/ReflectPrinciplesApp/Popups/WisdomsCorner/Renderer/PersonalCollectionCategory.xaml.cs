/*
 * Lists the user's quote collections: a leading true value, the liked-quotes playlist, all owned
 * quotes, then saved and user playlists, rebuilt whenever the library model raises its update
 * event. The view subscribes on construction and when attached to a parent, and unsubscribes when
 * detached or finalized.
 */
using QuoteTest.Scripts.Models.Library;
using QuoteTest.Scripts.Models.Playlists;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.ReflectPrinciplesApp.Popups.WisdomsCorner.Renderer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PersonalCollectionCategory : ContentView
    {
        public PersonalCollectionCategory()
        {
            InitializeComponent();
            PopulateCollections();
            Subscribe();
        }

        ~PersonalCollectionCategory()
        {
            Unsubscribe();
        }

        void Subscribe()
        {
            // Removing first keeps a single handler, since both the constructor and OnParentSet
            // call Subscribe.
            LibraryModel.Instance.ModelUpdated -= PopulateCollections;
            LibraryModel.Instance.ModelUpdated += PopulateCollections;
        }

        void Unsubscribe()
        {
            LibraryModel.Instance.ModelUpdated -= PopulateCollections;
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // A null parent means the view was removed; dropping the handler stops the singleton's
            // event from keeping this view referenced.
            if (Parent == null)
            {
                Unsubscribe();
            }
            else
            {
                Subscribe();
                // Refreshes because updates raised while detached were missed.
                PopulateCollections();
            }
        }

        void PopulateCollections()
        {
            // Order is fixed: the true value, liked quotes and owned quotes come first, then saved
            // and user playlists.
            var objects = new System.Collections.Generic.List<object>() { true, PlaylistsModel.Instance.LikedQuotesPlaylist        // Liked Quotes
                       , LibraryModel.Instance.Library.OwnedQuotes };                                                                // All Quotes
                                                                                                                                     // Playlist Groups
            objects.AddRange(LibraryModel.Instance.Library.SavedPlaylists);
            objects.AddRange(LibraryModel.Instance.Library.UserPlaylists);

            playlistList.ItemsSource = objects;
        }
    }
}
