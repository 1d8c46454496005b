/*
 * Shows the search page's author playlists, or a locked-feature panel while the authors feature is
 * still locked. The constructor sets the list's item template and loads authors from the shared
 * search content model. UpdateAuthors picks which of the two views is visible. PopulateList fades
 * the list in only on its first fill. Swipes on the list are sent to analytics as up or down
 * scrolls.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuoteTest.Components.Playlists;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Models.WisdomsCorner;
using QuoteTest.Scripts.Utilities.Analytics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Search
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AuthorsContainer : ContentView
    {
        public double AuthorWidthRequest
        {
            // Holder width 400 gives 108; Math.Max keeps the result at 0 or above if the holder
            // width is negative.
            get { return Math.Max(0, MainHolder.Width * 0.27); }
        }

        public double AuthorHeightRequest
        {
            // Keeps a 1.45 height-to-width ratio: a width of 108 gives 156.6.
            get { return Math.Max(0, AuthorWidthRequest * 1.45 ); }
        }
        public AuthorsContainer()
        {
            InitializeComponent();

            //setup item template
            this.authorsList.ItemTemplate = new DataTemplate(() =>
            {
                // Sizes are read each time an item is created, so they follow the holder's width
                // at that moment.
                return new SimplePlaylistControl()
                {
                    Padding = new Thickness(12, 0, 12, 12),
                    TitleFontSize = 12,
                    WidthRequest = AuthorWidthRequest,
                    HeightRequest = AuthorHeightRequest
                };
            });

            UpdateAuthors(WisdomCornerModel.Instance.SearchPageContentWrapper.Authors);
        }

        public bool Initialized { get; private set; }

        public void UpdateAuthors(List<PlaylistWrapper> authors)
        {
            if (ProgressionUtil.IsFeatureUnlocked(FeatureId.WisdomCornerAuthors))
            {
                MainHolder.IsVisible = true;
                ScreenLockedComponent.IsVisible = false;
                
                PopulateList(authors);
            }
            else
            {
                MainHolder.IsVisible = false;
                ScreenLockedComponent.IsVisible = true;
                ScreenLockedComponent.UpdateView(AppMechanics.Instance.userLevelSettings.FindUnlockInfo(FeatureId.WisdomCornerAuthors));
            }
        }

        async void PopulateList(List<PlaylistWrapper> authors)
        {
            this.authorsList.ItemsSource = authors;
            
            //animate
            if (!Initialized)
            {
                // Later updates only replace the items and skip the fade.
                Initialized = true;
                MainHolder.Opacity = 0;
                // Yields once after hiding the holder, then fades it to full opacity over 400 ms.
                await Task.Delay(1);
                
                this.MainHolder.FadeTo(1, 400);
            }
        }

        void OnListSwiped(object sender, SwipedEventArgs e)
        {
            if (e.Direction == SwipeDirection.Up)
            {
                UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Swipe, UserInteractionAnalyticTracking.InteractiveElement.ScrollSearchAuthorsUp);
            }
            else
            {
                // Every direction other than Up, including left and right, is logged as a downward
                // scroll.
                UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Swipe, UserInteractionAnalyticTracking.InteractiveElement.ScrollSearchAuthorsDown);
            }
        }
    }
}
