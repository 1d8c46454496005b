/*
 * Shows a modal popup with a user's account details. The constructor starts a loading animation
 * and hands InitializeAsync to a TaskLoaderNotifier bound to the view. InitializeAsync waits for
 * both the server fetch and a minimum delay, then either closes the popup or fills username, level
 * and statistics from the stored response. Tapping the edit icon opens a username prompt that
 * reopens after blank input.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Plugin.StoreReview;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using Rg.Plugins.Popup.Animations;
using Sharpnado.Presentation.Forms;
using Sharpnado.Presentation.Forms.CustomViews;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.AccountInfo
{
    public partial class AccountInfoPopup : RPopup
    {
        private long userId;
        /// <summary>
        /// Set by InitializeAsync; the Update methods read it without null checks, so they rely on
        /// the null test made there.
        /// </summary>
        private GetAccountInfoResponse response;
        
        public TaskLoaderNotifier LoaderTask { get; private set; }

        public AccountInfoPopup(User user)
        {
	        InitializeComponent();
	        this.userId = user.id;
	        
	        LoadingAnimation.StartLoadingAnimation();
	        LoaderTask = new TaskLoaderNotifier(InitializeAsync);
	        Content.BindingContext = this;
	        TaskLoaderView.TaskLoaderNotifier = LoaderTask;
        }

        private async Task InitializeAsync()
        {
	        // Running the delay alongside the fetch keeps the loader visible at least 600 ms: a
	        // 100 ms reply still waits 600 ms, a 900 ms reply waits 900 ms.
	        Task delayTask = Task.Delay(600);
	        Task<GetAccountInfoResponse> serverTask = UserModel.Instance.GetAccountInfo(userId);
	        await Task.WhenAll(delayTask, serverTask);
	        
	        // Result does not block here because WhenAll has already completed the task.
	        response = serverTask.Result;

	        // A missing response or user record closes the popup instead of showing empty fields.
	        if (response == null || response.userMsg == null)
	        {
		        await PopupManager.RemovePageAsync(this);
		        return;
	        }
	        
	        LoadingAnimation.EndLoadingAnimation();
	        UpdateView();
	        
        }

        public static Task Show(User user)
        {
	        return PopupManager.PushModalAsync(new AccountInfoPopup(user));
        }

        private void UpdateView()
        {
	        UpdateUsername();
	        UpdateUserLevel();
	        UpdateStatistics();
        }

        private void UpdateStatistics()
        {
	        CommunityScore.Score = response.communityScore.ToString();
	        QuoteAmount.Score = response.quotesAdded.ToString();
	        PrinciplesAmount.Score = response.principlesAdded.ToString();
        }

        private void UpdateUsername()
        {
	        UsernameLabel.Text = response.userMsg.username;
	        // Only the viewer's own account shows the edit icon and enables the username holder.
	        bool isUsersAccount  = UserModel.Instance.UserId == response.userMsg.id;
	        EditIcon.IsVisible = UserModel.Instance.UserId == response.userMsg.id;
	        UsernameHolder.IsEnabled = isUsersAccount;
        }

        private void UpdateUserLevel()
        {
	        // Level and bar progress both come from the same experience value through the app-wide
	        // level settings.
	        int levels = AppMechanics.Instance.userLevelSettings.CalculateLevel(response.userMsg.experience);
	        
	        LevelProgressBar.Progress = AppMechanics.Instance.userLevelSettings.GetLevelProgress(response.userMsg.experience);
	        LevelProgressBar.LevelText = levels.ToString();
        }

        private async void BtnClose_Clicked(object sender, EventArgs e)
        {
	        await PopupManager.RemovePageAsync(this);
        }

        private void EditIcon_OnTapped(object sender, EventArgs e)
        {
	        ShowEditUsernameDialog();
        }

        private async void OnNewUsernameEntered(PromptResult result)
        {
	        if (result.Ok)
	        {
		        string newUsername = result.Text?.Trim();
		        // Whitespace-only input is empty after Trim, so it falls to the else branch, which
		        // alerts and reopens the prompt.
		        if (!string.IsNullOrEmpty(newUsername) && !string.IsNullOrWhiteSpace(newUsername))
		        {
			        // The label changes only when EditUsername returns true; otherwise the old
			        // name stays.
			        if (await UserModel.Instance.EditUsername(newUsername))
			        {
				        UsernameLabel.Text = newUsername;
			        }
		        }
		        else
		        {
			        await UserDialogs.Instance.AlertAsync("New username is invalid!", "Error");
			        ShowEditUsernameDialog();
		        }
	        }
        }

        private void ShowEditUsernameDialog()
        {
	        var config = new PromptConfig()
		        .SetPlaceholder("Enter your new username")
		        .SetMessage("Your username will appear on feed posts and comments.")
		        .SetTitle("Change username")
		        .SetAction(OnNewUsernameEntered)
		        .SetMaxLength(16);
	        UserDialogs.Instance.Prompt(config);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
	        double scale = ViewUtility.CalculateScaleForWidth(width);
	        // Children are laid out at the fixed design width, then MainContent is scaled by the
	        // factor ViewUtility computes from the real width.
	        base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
	        MainContent.Scale = scale;
        }
    }
}
