/*
 * Shows a popup where the user edits the tags behind their Daily Mix, then submits the new tag set
 * or removes the personalization. The constructor hands InitializeAsync to a loader notifier. Once
 * the server response arrives, Init splits its tags into a selected collection and a pool, and
 * binds each to a list whose tap command moves the tapped tag to the other collection. The
 * response field holds the tag limits and the updates-left count, which the tap commands and the
 * update button check. The tap commands are attached only after the response is set.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using QuoteTest.Components.Tutorial;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Payments;
using static QuoteTest.Scripts.Payments.GoPremiumReasonsExtensions;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using Rg.Plugins.Popup.Pages;
using Sharpnado.Presentation.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.DailyMixPersonilization
{
    public partial class DailyMixPersonilizationPopup : PopupPage
    {
        /// <summary>
        /// Server data for this popup. It is read later for the free and premium tag limits, the
        /// remaining update count and the original tags used for change detection.
        /// </summary>
        private GetDailyMixPersonalizationResponse response;
        private Collection<DailyMixInterestData> selectedTags;
        private Collection<DailyMixInterestData> poolOfTags;
        private ICommand _SelectedTagTapCommand;
        private ICommand _PoolTagsTapCommaned;
        /// <summary>
        /// Set while an update request is awaited, so a second tap on the update button does
        /// nothing.
        /// </summary>
        private bool sendingToServer;

        public DailyMixPersonilizationPopup()
        {
            InitializeComponent();
            LoadingAnimation.StartLoadingAnimation();
            // The notifier wraps InitializeAsync and is given to TaskLoaderView on the last line
            // of the constructor.
            LoaderTask = new TaskLoaderNotifier(InitializeAsync);
            // Binds the content to the page itself, so the XAML can reach LoaderTask and the tap
            // commands.
            Content.BindingContext = this;
            TaskLoaderView.TaskLoaderNotifier = LoaderTask;
        }

        public TaskLoaderNotifier LoaderTask { get; private set; }

        private void InitData()
        {
            // The remove button shows only when the user already has tags to remove.
            if (!response.myTags.IsNullOrEmpty())
            {
                BtnRemove.IsVisible = true;
                selectedTags = new ObservableCollection<DailyMixInterestData>(response.myTags);
            }
            else
            {
                selectedTags = new ObservableCollection<DailyMixInterestData>();
                BtnRemove.IsVisible = false;
            }

            // The pool holds the server's pool minus the tags already selected. For example, pool
            // A, B, C with myTags B gives the pool A, C. Contains relies on DailyMixInterestData
            // equality.
            poolOfTags = new ObservableCollection<DailyMixInterestData>();
            for (int i = 0; i < response.poolOfTags.Count; i++)
            {
                DailyMixInterestData tag = response.poolOfTags[i];
                if (!selectedTags.Contains(tag))
                {
                    poolOfTags.Add(tag);
                }
            }
        }

        private async Task InitializeAsync()
        {
            // The 600 ms delay runs alongside the fetch, so the loading animation lasts at least
            // that long. After WhenAll, reading Result does not block because both tasks have
            // finished.
            Task delayTask = Task.Delay(600);
            Task<GetDailyMixPersonalizationResponse> serverTask = PlaylistsModel.Instance.GetDailyMixPersonalization();
            await Task.WhenAll(delayTask, serverTask);
            response = serverTask.Result;
            // A null response means there is nothing to edit, so the popup closes itself.
            if (response == null)
            {
                await PopupManager.RemovePageAsync(this, true);
            }
            else
            {
                LoadingAnimation.EndLoadingAnimation();
                Init();
            }
        }

        private void Init()
        {
            InitData();
            SelectedTagsList.ItemTapCommand = SelectedTagTapCommand;
            PoolOfTagsList.ItemTapCommand = PoolTagsTapCommaned;
            SelectedTagsList.ItemsSource = selectedTags;
            PoolOfTagsList.ItemsSource = poolOfTags;
            UpdateEmptyView();
            UpdateSelectedTagsLabel();
        }

        public ICommand SelectedTagTapCommand
        {
            get
            {
                if (_SelectedTagTapCommand == null)
                {
                    // Created once and cached. It moves a tapped tag out of the selected list and
                    // appends it to the end of the pool.
                    _SelectedTagTapCommand = new DelegateCommand(tagName =>
                    {
                        DailyMixInterestData tag = tagName as DailyMixInterestData;
                        selectedTags.Remove(tag);
                        poolOfTags.Add(tag);
                        UpdateSelectedTagsLabel();
                        UpdateEmptyView();
                    });
                }
                return _SelectedTagTapCommand;
            }
        }

        private void UpdateEmptyView()
        {
            EmptyView.IsVisible = selectedTags.Count == 0;
        }

        public ICommand PoolTagsTapCommaned
        {
            get
            {
                if (_PoolTagsTapCommaned == null)
                {
                    _PoolTagsTapCommaned = new DelegateCommand(async tagName =>
                    {
                        // For free users the limit is maxTagsForFree. With a limit of 3 and 3 tags
                        // selected, 3 + 1 > 3, so the tag is not added and the premium prompt is
                        // shown instead.
                        if (!UserModel.Instance.FeatureStatus.premium && selectedTags.Count + 1 > response.maxTagsForFree)
                        {
                            GoPremiumHelper.ClickedLockedContent(GoPremiumReason.DailyMixPersonalisationNumberOfTags);
                            return;
                        }
                        // The premium limit applies to every user, premium or not.
                        if (selectedTags.Count + 1 > response.maxTagsForPremium)
                        {
                            await Toast.ShowInfo("Because of quality of Daily Mix, you already selected maximum number of tags.", null);
                            return;
                        }
                        DailyMixInterestData tag = tagName as DailyMixInterestData;
                        selectedTags.Add(tag);
                        poolOfTags.Remove(tag);
                        UpdateEmptyView();
                        UpdateSelectedTagsLabel();
                        // A newly selected tag is appended at the end, so the view scrolls there
                        // to show it.
                        await SelectedTagsScrollView.ScrollToAsync(SelectedTagsList, ScrollToPosition.End, false);
                    });
                }
                return _PoolTagsTapCommaned;
            }
        }

        private void UpdateSelectedTagsLabel()
        {
            SelectedTagsLabel.Text = "Selected Tags (" + selectedTags.Count.ToString() + ")";
        }

        private async void BtnUpdateNow_Clicked(object sender, EventArgs e)
        {
            // Premium users skip the updates-left check. Free users with 0 updates left get the
            // premium prompt.
            if (!UserModel.Instance.FeatureStatus.premium && response.updatesLeft == 0)
            {
                GoPremiumHelper.ClickedLockedContent(GoPremiumReason.DailyMixPersonalisation);
                return;
            }
            if (selectedTags.Count == 0)
            {
                await Toast.ShowAlert("You need to select at least one tag!", null);
                return;
            }
            if (!didUserMakeAnyChanges())
            {
                await Toast.ShowAlert("You need to make some changes, so that we can update your Daily Mix.", null);
                return;
            }
            // This check comes after the validations, so their messages still appear during an
            // in-flight request.
            if (sendingToServer)
            {
                return;
            }
            sendingToServer = true;
            // Sends the current tags and the remaining update count, one less than before this
            // update.
            await PlaylistsModel.Instance.UpdateDailyMixPersonalization(selectedTags.ToList(), response.updatesLeft - 1);
            sendingToServer = false;
            await PopupManager.RemovePageAsync(this, true);
            Toast.Success("Your Daily Inspiration is updated! Come tomorrow to check new inspiration!", null);
        }

        /// <summary>
        /// Compares the selection with the original tags without regard to order. If myTags is A, B
        /// and the selection is B, A, the counts match and each selected tag is found, so it
        /// returns false.
        /// </summary>
        private bool didUserMakeAnyChanges()
        {
            // A null original list with any selected tags counts as a change.
            if (response.myTags == null && selectedTags.Count > 0)
            {
                return true;
            }
            if (response.myTags.Count != selectedTags.Count)
            {
                return true;
            }
            for (int i = 0; i < selectedTags.Count; i++)
            {
                DailyMixInterestData tag = selectedTags[i];
                if (!response.myTags.Contains(tag))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lays the page out at the fixed design width, then scales the content. With a scale of
        /// 0.5 and a height of 800, layout gets 1600, which the 0.5 scale shrinks back to 800 on
        /// screen.
        /// </summary>
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double scale = ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
            MainContent.ScaleX = scale;
            MainContent.ScaleY = scale;
        }

        private async void InfoIcon_OnTapped(object sender, EventArgs e)
        {
            await TooltipPopup.ShowTooltip("You Daily Inspiration will be made based on tags you selected.", null, InfoIcon, TooltipPosition.Bottom, true, 14d, true, true, null);
        }

        private async void BtnRemove_Clicked(object sender, EventArgs e)
        {
            // Disabled first, so repeated taps cannot start a second removal while the first is
            // awaited.
            BtnRemove.IsEnabled = false;
            await PlaylistsModel.Instance.RemoveDailyMixPersonalization();
            await PopupManager.RemovePageAsync(this, true);
        }
    }
}
