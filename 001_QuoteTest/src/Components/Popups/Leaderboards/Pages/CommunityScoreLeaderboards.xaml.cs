/*
 * Shows the community score leaderboard. The constructor starts a loading animation, sets the row
 * template, and hands a TaskLoaderNotifier built on InitializeAsync to the TaskLoaderView. When
 * the loader runs, InitializeAsync fetches entries from the shared LeaderboardsModel, stops the
 * animation and fills the list.
 */
using QuoteTest.Components.Popups.Leaderboards.Renderers;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models;
using Sharpnado.Presentation.Forms;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace QuoteTest.Components.Popups.Leaderboards.Pages
{
    using AccountInfo = QuoteTest.Scripts.Messages.AccountInfo;

    public partial class CommunityScoreLeaderboards : ContentView
    {
        public TaskLoaderNotifier<List<AccountInfo>> LoaderTask { get; private set; }

        public CommunityScoreLeaderboards()
        {
            InitializeComponent();

            this.LoadingAnimation.StartLoadingAnimation();

            this.LoaderTask = new TaskLoaderNotifier<List<AccountInfo>>(this.InitializeAsync, false);

            this.InitListDataTemplate();

            Content.BindingContext = this;

            this.TaskLoaderView.TaskLoaderNotifier = this.LoaderTask;
        }

        #region Methods

        private void InitListDataTemplate()
        {
            // Each row is a new renderer whose Parent is the list itself.
            this.UsersList.ItemTemplate = new DataTemplate(() => new CommunityScoreLeaderboardRenderer() { Parent = this.UsersList });
        }

        private async Task<List<AccountInfo>> InitializeAsync()
        {
            // Adds a fixed half-second wait before the fetch starts.
            await Task.Delay(500);

            var communityScoreLeaderboardEntries = await LeaderboardsModel.Instance.FetchCommunityScoreLeaderboards();

            // If the fetch throws, this line is skipped and the animation keeps running.
            this.LoadingAnimation.EndLoadingAnimation();

            this.UsersList.ItemsSource = communityScoreLeaderboardEntries;

            return communityScoreLeaderboardEntries;
        }

        #endregion
    }
}
