/*
 * Shows the popular-posts feed by giving the XAML list FeedList loader delegates backed by
 * FeedModel.Instance.GetPopularPostsAsync, then starting it; the first load and a refresh ask for
 * offset 0.
 */
using QuoteTest.Scripts.Messages.Feed;
using QuoteTest.Scripts.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Feed
{
    public partial class FeedPageBest : ContentView
    {
        ObservableCollection<FeedPostWrapper> dataProvider;

        public FeedPageBest()
        {
            InitializeComponent();

            FeedList.Loader = InitializeAsync;
            // Refresh reuses the initial loader, so a refresh requests the same first page as
            // startup.
            FeedList.RefreshLoader = InitializeAsync;
            FeedList.InfiniteScrollLoader = GetItems;

            FeedList.StartLoading();
        }

        async Task<List<FeedPostWrapper>> InitializeAsync()
        {
            var posts = await FeedModel.Instance.GetPopularPostsAsync(0);
            return posts;
        }

        /// <summary>
        /// The offset comes from FeedList and is passed through unchanged.
        /// </summary>
        async Task<List<FeedPostWrapper>> GetItems(int offset)
        {
            var array = await FeedModel.Instance.GetPopularPostsAsync(offset);
            return array;
        }
    }
}
