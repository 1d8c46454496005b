/*
 * Shows an experience leaderboard of accounts. The constructor starts a loading animation and
 * hands InitializeAsync to the TaskLoaderView through a TaskLoaderNotifier. When that task runs,
 * it fetches the entries, stops the animation and fills UsersList.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Models;
using Sharpnado.Presentation.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Leaderboards.Pages
{
    using AccountInfo = QuoteTest.Scripts.Messages.AccountInfo;

    public partial class ExperienceLeaderboards
    {
        public TaskLoaderNotifier<List<AccountInfo>> LoaderTask { get; private set;}
        
        public ExperienceLeaderboards()
        {
            InitializeComponent();
            LoadingAnimation.StartLoadingAnimation();
            LoaderTask = new TaskLoaderNotifier<List<AccountInfo>>(InitializeAsync, false);
            InitListDataTemplate();
            // Bindings inside Content resolve against this page, including LoaderTask.
            Content.BindingContext = this;
            TaskLoaderView.TaskLoaderNotifier = LoaderTask;
        }

        private void InitListDataTemplate()
        {
            // Each row gets a new renderer whose Parent is UsersList.
            UsersList.ItemTemplate = new DataTemplate(() =>
            {
                return new Renderers.LeaderboardExperienceRenderer
                {
                        Parent = UsersList
                };
            });
        }

        private async Task<List<AccountInfo>> InitializeAsync()
        {
            await Task.Delay(500);
            var res = await LeaderboardsModel.Instance.FetchExperienceLeaderboards();
            // This line is reached only if the fetch completes without throwing, so the animation
            // stops once the data exists.
            LoadingAnimation.EndLoadingAnimation();
            UsersList.ItemsSource = res;
            
            return res;
        }
    }
}
