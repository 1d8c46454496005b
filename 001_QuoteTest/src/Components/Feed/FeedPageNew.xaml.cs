/*
 * Shows the newest-posts feed by handing FeedList three loader delegates over
 * FeedModel.Instance.GetNewPostsAsync and then starting it. The first load and a refresh request
 * offset 0, while infinite scroll passes on whatever offset the list supplies.
 */
using QuoteTest.Scripts.Messages.Feed;
using QuoteTest.Scripts.Models;
using Sharpnado.Presentation.Forms;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Feed
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedPageNew : ContentView
    {
        /// <summary>
        /// Code outside this class can read LoaderTask but cannot set it.
        /// </summary>
        public TaskLoaderNotifier<List<FeedPostWrapper>> LoaderTask
        {
            get;
            private set;
        }

        public FeedPageNew()
        {
            InitializeComponent();

            FeedList.Loader = InitializeAsync;
            FeedList.RefreshLoader = InitializeAsync;
            FeedList.InfiniteScrollLoader = GetPosts;

            FeedList.StartLoading();
        }

        async Task<List<FeedPostWrapper>> InitializeAsync()
        {
            var posts = await FeedModel.Instance.GetNewPostsAsync(0);
            return posts;
        }

        /// <summary>
        /// Forwards the offset unchanged, so this view does no paging arithmetic itself.
        /// </summary>
        async Task<List<FeedPostWrapper>> GetPosts(int offset)
        {
            var array = await FeedModel.Instance.GetNewPostsAsync(offset);
            return array;
        }
    }
}
