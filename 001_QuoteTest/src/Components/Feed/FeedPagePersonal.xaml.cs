/*
 * Shows the personal feed the same way as the other feed views, but through
 * FeedModel.Instance.GetPersonalPostsAsync, with offset 0 for the first load and for a refresh.
 */
using QuoteTest.Scripts.Messages.Feed;
using QuoteTest.Scripts.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Feed
{
    public partial class FeedPagePersonal : ContentView
    {
        public FeedPagePersonal()
        {
            InitializeComponent();

            FeedList.Loader = InitializeAsync;
            FeedList.RefreshLoader = InitializeAsync;
            FeedList.InfiniteScrollLoader = GetItems;

            // StartLoading is called only after all three loaders are assigned.
            FeedList.StartLoading();
        }

        async Task<List<FeedPostWrapper>> InitializeAsync()
        {
            var posts = await FeedModel.Instance.GetPersonalPostsAsync(0);
            return posts;
        }

        /// <summary>
        /// Infinite scroll passes its own offset straight through to the model.
        /// </summary>
        async Task<List<FeedPostWrapper>> GetItems(int offset)
        {
            var array = await FeedModel.Instance.GetPersonalPostsAsync(offset);
            return array;
        }
    }
}
