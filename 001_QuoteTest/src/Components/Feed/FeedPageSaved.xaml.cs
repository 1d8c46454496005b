/*
 * Shows saved feed posts in a list that pages data from the shared FeedModel and stays in sync as
 * posts are saved or unsaved. The constructor routes the initial and refresh loads to offset zero.
 * Reset installs the paging loader and starts loading. A SaveStatusChanged subscription adds or
 * removes list items.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuoteTest.Scripts.Messages.Feed;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Feed
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedPageSaved : ContentView
    {
        #region Initialization
        public FeedPageSaved()
        {
            InitializeComponent();
            this.FeedList.Loader = InitializeAsync;
            this.FeedList.RefreshLoader = InitializeAsync;
            // Called here so the first load starts at construction.
            Reset();
            FeedModel.Instance.SaveStatusChanged += OnSaveStatusChanged;
        }

        public void Reset()
        {
            this.FeedList.InfiniteScrollLoader = GetPosts;
            this.FeedList.StartLoading();
        }

        ~FeedPageSaved()
        {
            FeedModel.Instance.SaveStatusChanged -= OnSaveStatusChanged;
        }
        #endregion

        #region Events
        private void OnSaveStatusChanged(object sender, FeedPostWrapper e)
        {
            // Asks the model for the post's current saved state, since the event carries only the
            // post.
            if (FeedModel.Instance.IsSaved(e))
            {
                this.FeedList.AddItem(e);
            }
            else
            {
                this.FeedList.DeleteItem(e);
            }
        }
        #endregion

        private async Task<List<FeedPostWrapper>> InitializeAsync()
        {
            return await FeedModel.Instance.GetSavedPosts(0);
        }

        /// <summary>
        /// The offset goes straight to the model; InitializeAsync is this same query at offset 0.
        /// </summary>
        private async Task<List<FeedPostWrapper>> GetPosts(int offset)
        {
            return await FeedModel.Instance.GetSavedPosts(offset);
        }
    }
}
