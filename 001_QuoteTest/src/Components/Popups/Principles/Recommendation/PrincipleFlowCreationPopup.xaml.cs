/*
 * Runs a stepped flow that creates a principle inside the given principle list. Show pushes the
 * popup modally, and OnStart gives the step holder new flow data. Each time a step starts, the
 * wide background slides left. When the flow finishes, the title and core value from that data go
 * to PrinciplesModel behind a loading popup. Any open AddPrinciplePopup is then closed, the
 * callback gets the new principle, and this popup removes itself.
 */
using System;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Scripts.Models.Principles;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Principles.Recommendation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrincipleFlowCreationPopup : RPopup
    {
        public PrincipleFlowCreationPopup(PrincipleListWrapper principleListWrapper, Action<PrincipleWrapper> onCreated = null)
        {
            InitializeComponent();
            ownerList = principleListWrapper;
            this.onCreated = onCreated;
        }

        protected override void OnStart()
        {
            base.OnStart();

            // New data on each start, so the finish handler reads only the values entered in this
            // run of the flow.
            ftueStepsHolder.BindingContext = new global::QuoteTest.Components.Ftue.FtueData();
            ftueStepsHolder.Initialize();
        }

        public static Task Show(PrincipleListWrapper principleListWrapper, Action<PrincipleWrapper> onCreated = null)
        {
            return PopupManager.PushModalAsync(new PrincipleFlowCreationPopup(principleListWrapper, onCreated));
        }

        #region BACKGROUND

        
        private void BackgroundImageLoadedSuccess(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e)
        {
            // UI size properties are set on the main thread. Sizing to the image's original pixels
            // lets it be wider than the view so it can pan.
            Device.InvokeOnMainThreadAsync(() =>
            {
                WideBackgroundImage.WidthRequest = e.ImageInformation.OriginalWidth;
                WideBackgroundImage.HeightRequest = e.ImageInformation.OriginalHeight;
            });
        }

        private async void ftueStepsHolder_OnNextStarted(object sender, EventArgs e)
        {
            // Example: width 1000 and 5 steps give 1000/10 = 100, so each step shifts the image
            // 100 left over 400 ms. The extra 5 keeps the total shift under the full width.
            double part = WideBackgroundImage.WidthRequest / (ftueStepsHolder.TotalSteps + 5);
            await WideBackgroundImage.TranslateTo(WideBackgroundImage.TranslationX - part, 0, 400, Easing.SinOut);
        }

        PrincipleListWrapper ownerList;
        Action<PrincipleWrapper> onCreated;
        private async void FlowComponent_OnFinished(object sender, EventArgs e)
        {
            var request = new CreatePrincipleRequest();
            var context = ftueStepsHolder.BindingContext as global::QuoteTest.Components.Ftue.FtueData;
            // If the holder's context is not flow data, nothing is created and the popup stays
            // open.
            if (context == null)
                return;
            request.title = context.Principle.title;
            request.coreValue = context.Principle.coreValue;
            request.principleListId = ownerList.Id;
            var loadingPage = new LoadingPopupPage("Creating principle...");
            await PopupManager.PushModalAsync(loadingPage);
            var principle = await PrinciplesModel.Instance.CreatePrinciple(ownerList, request);
            await PopupManager.RemovePageAsync(loadingPage);
            var popup = PopupManager.FindOpenedPopup<AddPrinciplePopup>();
            if (popup != null)
                await PopupManager.RemovePageAsync(popup, false);
            // The callback is optional and gets the principle before this popup closes.
            if(onCreated != null)
                onCreated(principle);
            await Task.Delay(100);
            await PopupManager.RemovePageAsync(this);
        }

        #endregion

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            LayoutChilrenWithCustomSystemPadding(x, y, width, height);
        }

        public override void OnClose()
        {
            base.OnClose();
            // Clearing Content on close drops the whole view tree before a collection is forced.
            Content = null;
            GC.Collect();
        }
    }
}
