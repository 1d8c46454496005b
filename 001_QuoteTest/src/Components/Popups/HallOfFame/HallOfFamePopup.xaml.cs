/*
 * A modal popup that fetches lists of principles, shows them in a scrollable list and opens a
 * chosen list, with premium lists gated by the user's premium status. The constructor starts a
 * loading animation and hands InitializeAsync to a TaskLoaderNotifier bound to the loader view.
 * InitializeAsync gets the lists from HallOfFameModel and fills PrincipleList. Layout scales the
 * content from a fixed design width to the real width. HallOfFameUtil either fetches a list's
 * principles on demand and shows them, or routes the user to the premium offer.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Rg.Plugins.Popup.Pages;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Components.Popups.Elements;
using Sharpnado.Presentation.Forms;
using QuoteTest.Components.Popups.Animations;
using QuoteTest.Scripts.Models;
using QuoteTest.Components.Popups.HallOfFame.Renderers;
using System.Collections.Generic;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities.Extensions;
using QuoteTest.Scripts.Payments;
using static QuoteTest.Scripts.Payments.GoPremiumReasonsExtensions;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Scripts.Messages.AppMechanics;

namespace QuoteTest.Components.Popups.HallOfFame
{
    
    public partial class HallOfFamePopup : PopupPage
    {
        /// <summary>
        /// The loader view displays this notifier's state, and its result is the list returned by
        /// InitializeAsync.
        /// </summary>
        public TaskLoaderNotifier<List<PrincipleListWrapper>> LoaderTask { get; private set; }

        public HallOfFamePopup()
        {
            InitializeComponent();

            PopupTitle.TitleText = FeatureInfos.GetFeatureInfoById(FeatureId.HallOfFame).Title;
            
            StartLoadingAnimation();
            LoaderTask = new TaskLoaderNotifier<List<PrincipleListWrapper>>(InitializeAsync, false);

            // Setting the binding context to the popup lets the content's bindings reach its
            // public members, such as LoaderTask.
            Content.BindingContext = this;
            TaskLoaderView.TaskLoaderNotifier = LoaderTask;
        }
        
        public static Task Show()
        {
            // Builds the popup on the main thread and pushes it only after construction finishes.
            return Device.InvokeOnMainThreadAsync(
                () => PopupManager.PushModalAsync(new HallOfFamePopup(), true));
        }

        private void StartLoadingAnimation()
        {
            LoadingAnimation.StartLoadingAnimation();
        }

        private void EndLoadingAnimation()
        {
            LoadingAnimation.EndLoadingAnimation();
        }

        private async Task<List<PrincipleListWrapper>> InitializeAsync()
        {
            List<PrincipleListWrapper> principleLists = await HallOfFameModel.Instance.Fetch();

            // The list view gets its items here, as well as through the notifier's returned
            // result.
            PrincipleList.ItemsSource = principleLists;

            return principleLists;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // This stops the animation that the constructor started.
            EndLoadingAnimation();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double scale = ViewUtility.CalculateScaleForWidth(width);
            // Children lay out at the design width with the height stretched by the inverse scale,
            // so that scaling MainHolder maps them back onto the real page. With a scale of 0.5,
            // an 800-high page lays out at 1600, which becomes 800 after scaling.
            var shiftedHeight = height / scale;
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, shiftedHeight);

            MainHolder.Scale = scale;
        }

        private async void SwipeGestureRecognizer_Swiped(object sender, SwipedEventArgs e)
        {
            await PopupManager.RemovePageAsync(this, true);
        }

        private void HallOfFameRenderer_BindingContextChanged(object sender, EventArgs e)
        {
            var item = sender as View;

            if (item != null)
            {
                // Each renderer view is reparented to PrincipleList when its binding context
                // changes; a sender that is not a View is ignored.
                item.Parent = PrincipleList;
            }
        }
    }

    public class HallOfFameUtil
    {
        public static async void TryToOpenList(PrincipleListWrapper principleList)
        {
            if (principleList.IsPremium == false || UserModel.Instance.FeatureStatus.premium)
            {
                // A list's principles are fetched only when they are null or empty, behind a
                // loading popup that is removed once the fetch finishes.
                if (principleList.Principles.IsNullOrEmpty())
                {
                    var loadingPopup = new LoadingPopupPage("Loading principles...");

                    await PopupManager.PushModalAsync(loadingPopup, true);
                    await PrinciplesModel.Instance.GetListData(principleList);
                    await PopupManager.RemovePageAsync(loadingPopup, true);
                }

                await LifePrinciplesPopup.Show(principleList);
            }
            else
            {
                // Locked premium lists for non-premium users lead to the premium flow with the
                // Content reason.
                GoPremiumHelper.ClickedLockedContent(GoPremiumReason.Content);
            }
        }
    }
}
