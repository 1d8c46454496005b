/*
 * Shows a single principle list in a popup and ties the popup to that list's lifetime. The
 * constructor subscribes to the model's list-deletion event, and the popup removes itself when a
 * list with the same Id is deleted. OnClose and the finalizer both drop that subscription. OnStart
 * hands the list to the embedded component and, only when IsMine is true, shows the more-options
 * button and completes a tutorial step. A swipe also closes the popup.
 */
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Models.Principles;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Principles {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LifePrinciplesPopup : RPopup {
        private PrincipleListWrapper principleList;

        public LifePrinciplesPopup(PrincipleListWrapper principleListWrapper) {
            InitializeComponent();
            principleList = principleListWrapper;
            PrinciplesModel.Instance.OnDeletedList += OnDeletedListAsync;
        }

        ~LifePrinciplesPopup() {
            PrinciplesModel.Instance.OnDeletedList -= OnDeletedListAsync;
        }

        public static Task Show(PrincipleListWrapper principleListWrapper) {
            // The popup is built and pushed on the main thread, so the returned task finishes once
            // the push has completed.
            return Device.InvokeOnMainThreadAsync(() => PopupManager.PushModalAsync(new LifePrinciplesPopup(principleListWrapper), true));
        }

        private async void OnDeletedListAsync(PrincipleListWrapper principleListWrapper) {
            // Matching is by Id, so a different wrapper instance for the same list still closes
            // this popup.
            if(principleList.Id == principleListWrapper.Id) {
                await PopupManager.RemovePageAsync(this, true);
            }
        }

        protected override void OnStart() {
            base.OnStart();
            LifePrinciplesComponent.PrincipleListWrapper = principleList;
            LifePrinciplesComponent.MoreOptionsButtonVisible = principleList.IsMine();
            LifePrinciplesComponent.PageTitle.BackButtonVisible = true;
            // Refresh is called only after the wrapper, button visibility and back-button flag
            // have been set on the component.
            LifePrinciplesComponent.Refresh();
            if(principleList.IsMine()) {
                TutorialModel.Instance.CompleteTutorialStep(TutorialStepType.ShowLifePrinciplesList);
            }
        }

        public override void OnClose() {
            base.OnClose();
            // Closing a hall of fame list counts as a reward action; principleList is null-checked
            // here though other members assume it is set.
            if(principleList != null && principleList.Type == PrincipleListWrapper.HallOfFame) {
                VariableRewardModel.Instance.OnFinishedAction(VariableRewardAction.BrowseHallOfFameList);
            }
            // Unsubscribing here stops deletion events from reaching a closed popup without
            // waiting for the finalizer.
            PrinciplesModel.Instance.OnDeletedList -= OnDeletedListAsync;
            LifePrinciplesComponent.Unsubscribe();
        }

        protected override void LayoutChildren(double x, double y, double width, double height) {
            //Scale the content
            double scale = ViewUtility.CalculateScaleForWidth(width);
            // The content is laid out at the fixed design width with the height divided by the
            // scale, then scaled by the same factor. For example, a scale of 0.5 and a height of
            // 800 give a layout height of 1600, which is drawn at 800.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
            LifePrinciplesComponent.Scale = scale;
        }

        private async void SwipeGestureRecognizer_Swiped(object sender, SwipedEventArgs e) {
            await PopupManager.RemovePageAsync(this, true);
        }
    }
}
