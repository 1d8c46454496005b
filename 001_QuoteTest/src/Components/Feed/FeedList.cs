/*
 * Shows feed posts in a CollectionView wrapped in a RefreshView, with one observable collection as
 * the only data the list renders through FeedPostRenderer. StartLoading and the pull-to-refresh
 * command both go through Load, which awaits a loader, clears the collection, resets the end flag
 * and appends the page. Near the end of the list the threshold handler fetches further pages, and
 * AddItem and DeleteItem edit the same collection by post Id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using QuoteTest.Components.Feed.Renderers;
using QuoteTest.Scripts.Messages.Feed;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms;

namespace QuoteTest.Components.Feed
{
    /// <summary>
    /// Pull-to-refresh list of feed posts. Loader fills the first page, RefreshLoader replaces the
    /// list on a pull, and InfiniteScrollLoader is asked for the next page with the number of posts
    /// already shown as its offset, until it returns none.
    /// </summary>
    public class FeedList : ContentView
    {
        /// <summary>
        /// Every load, page and single-post edit changes this collection, and the CollectionView
        /// follows its change notifications.
        /// </summary>
        private readonly ObservableCollection<FeedPostWrapper> items = new ObservableCollection<FeedPostWrapper>();
        private readonly CollectionView list;
        private readonly RefreshView refreshView;
        /// <summary>
        /// Set while a page request is awaited, so a threshold event that fires again as items
        /// arrive does not start a second request.
        /// </summary>
        private bool loadingMore;
        /// <summary>
        /// Set after an empty page and cleared by each Load, so a refresh lets paging start again.
        /// </summary>
        private bool reachedEnd;

        public Func<Task<List<FeedPostWrapper>>> Loader { get; set; }

        public Func<Task<List<FeedPostWrapper>>> RefreshLoader { get; set; }

        public Func<int, Task<List<FeedPostWrapper>>> InfiniteScrollLoader { get; set; }

        public View EmptyView
        {
            get => list.EmptyView as View;
            set => list.EmptyView = value;
        }

        public FeedList()
        {
            // A RemainingItemsThreshold of 2 raises the threshold event when two items remain
            // below the visible ones.
            list = new CollectionView
            {
                ItemsSource = items,
                ItemTemplate = new DataTemplate(() => new FeedPostRenderer()),
                RemainingItemsThreshold = 2
            };
            list.RemainingItemsThresholdReached += OnRemainingItemsThresholdReached;

            refreshView = new RefreshView { Content = list };
            // The command awaits the load before clearing IsRefreshing, so the spinner stays until
            // the new page is in the list.
            refreshView.Command = new Command(async () =>
            {
                await Load(RefreshLoader);
                refreshView.IsRefreshing = false;
            });
            Content = refreshView;
        }

        public async void StartLoading()
        {
            await Load(Loader);
        }

        public void AddItem(FeedPostWrapper post)
        {
            // New posts go to the top, and a post whose Id is already listed is skipped, for
            // example one that also arrived in a loaded page.
            if (items.All(p => p.Id != post.Id))
            {
                items.Insert(0, post);
            }
        }

        public void DeleteItem(FeedPostWrapper post)
        {
            // Matching by Id lets a different instance of the same post remove the listed one.
            items.Remove(items.FirstOrDefault(p => p.Id == post.Id));
        }

        private async Task Load(Func<Task<List<FeedPostWrapper>>> loader)
        {
            var posts = await loader();
            // Clearing after the await keeps the old posts visible until the new page has arrived.
            items.Clear();
            reachedEnd = false;
            AddPage(posts);
        }

        private async void OnRemainingItemsThresholdReached(object sender, EventArgs e)
        {
            if (loadingMore || reachedEnd || InfiniteScrollLoader == null)
            {
                return;
            }

            loadingMore = true;
            // The offset is the current item count, for example 20 after one page of 20 posts;
            // posts added or deleted one by one change this count too.
            var posts = await InfiniteScrollLoader(items.Count);
            reachedEnd = posts.IsNullOrEmpty();
            AddPage(posts);
            loadingMore = false;
        }

        private void AddPage(List<FeedPostWrapper> posts)
        {
            // A null page is treated as an empty one.
            foreach (var post in posts ?? new List<FeedPostWrapper>())
            {
                items.Add(post);
            }
        }
    }
}
