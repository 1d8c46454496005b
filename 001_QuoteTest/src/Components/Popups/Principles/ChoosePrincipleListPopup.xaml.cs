/*
 * Lets the user pick one of several principle lists and hands the chosen one to a callback. Show
 * deals with the simple cases itself. A null or empty collection gives the callback null, and a
 * single list is passed straight through, so the popup is pushed only for two or more lists.
 * InitView builds one renderer per list, and a click on any of them runs the callback and then
 * removes the popup.
 */
using QuoteTest.Components.Popups.Principles.Renderers;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models.Principles;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Principles {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChoosePrincipleListPopup : RPopup {
        IList<PrincipleListWrapper> principlesLists;
        Action<PrincipleListWrapper> callback;

        /// <summary>
        /// The callback may be null, and each call site checks it before invoking it.
        /// </summary>
        public ChoosePrincipleListPopup(bool closeOnBackgroundClick, IList<PrincipleListWrapper> principleLists, Action<PrincipleListWrapper> callback) {
            InitializeComponent();
            principlesLists = principleLists;
            this.callback = callback;
            CloseWhenBackgroundIsClicked = closeOnBackgroundClick;
            InitView();
        }

        /// <summary>
        /// Detaches the click handler from each child that casts to a renderer; children of other
        /// types are skipped.
        /// </summary>
        ~ChoosePrincipleListPopup() {
            for(int i = 0; i < ChooseListHolder.Children.Count; i++) {
                ChoosePrincipleListRenderer view = ChooseListHolder.Children[i] as ChoosePrincipleListRenderer;
                if(view != null) {
                    view.OnClicked -= Renderer_OnClicked;
                }
            }
        }

        /// <summary>
        /// Adds renderers in list order, each with its wrapper as binding context, and hides the
        /// separator of the final one only. With an empty collection no renderer is created, and
        /// lastView stays null.
        /// </summary>
        private void InitView() {
            ChoosePrincipleListRenderer lastView = null;
            foreach(PrincipleListWrapper principleListWrapper in principlesLists) {
                ChoosePrincipleListRenderer view = new ChoosePrincipleListRenderer();
                view.OnClicked += Renderer_OnClicked;
                ChooseListHolder.Children.Add(view);
                view.BindingContext = principleListWrapper;
                lastView = view;
            }
            ChoseListFrame.IsVisible = true;
            if(lastView != null) {
                lastView.VisibleSeparator = false;
            }
        }

        private async void Renderer_OnClicked(object sender, PrincipleListWrapper e) {
            // The callback runs before the removal starts, so it gets the choice even if the
            // removal is still pending.
            if(callback != null) callback(e);
            await PopupManager.RemovePageAsync(this, true);
        }

        public static async Task Show(bool closeOnBackgroundClick, IList<PrincipleListWrapper> principleLists, Action<PrincipleListWrapper> callback) {
            if(principleLists == null || principleLists.Count == 0) {
                if(callback != null) callback(null);
                return;
            }
            if(principleLists.Count == 1) {
                if(callback != null) callback(principleLists[0]);
                return;
            }
            await PopupManager.PushModalAsync(new ChoosePrincipleListPopup(closeOnBackgroundClick, principleLists, callback), true);
        }
    }
}
