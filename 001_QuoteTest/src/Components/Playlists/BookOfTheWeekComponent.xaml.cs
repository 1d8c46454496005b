/*
 * Displays the first playlist of an assigned category as a featured book, and on tap logs an
 * analytics event and opens that playlist in a popup.
 */
namespace QuoteTest.Components.Playlists {
    
    public partial class BookOfTheWeekComponent : global::Xamarin.Forms.ContentView {

        private QuoteTest.Scripts.Models.Playlists.CategoryDefinitionWrapper bookCategory;
        /// <summary>
        /// Set only by the BookCategory setter and passed to the popup on tap.
        /// </summary>
        private QuoteTest.Scripts.Models.Playlists.PlaylistWrapper bookWrapper;

        public BookOfTheWeekComponent() {
            this.InitializeComponent();
        }

        public QuoteTest.Scripts.Models.Playlists.CategoryDefinitionWrapper BookCategory {
            get {
                return this.bookCategory;
            }
            set {
                this.bookCategory = value;
                // Needs a non-null category with at least one playlist; only the first is shown.
                this.bookWrapper = this.bookCategory.Playlists[0];
                this.bookImage.Playlist = this.bookWrapper;
                Author.Text = this.bookWrapper.Author;
                Title.Text = this.bookWrapper.Name;
                Description.Text = this.bookWrapper.Description;
            }
        }

        private async void OnClick(object sender, System.EventArgs e)
        {
            QuoteTest.Scripts.Utilities.Analytics.UserInteractionAnalyticTracking.TrackInteraction(QuoteTest.Scripts.Utilities.Analytics.UserInteractionAnalyticTracking.Type.Tap, QuoteTest.Scripts.Utilities.Analytics.UserInteractionAnalyticTracking.InteractiveElement.BookOfTheWeek);
            // Runs after the tap is tracked; bookWrapper is still null if BookCategory was never
            // assigned.
            await QuoteTest.Scripts.Models.Playlists.PlaylistUtil.OpenPopup(bookWrapper, true);
        }
    }
}
