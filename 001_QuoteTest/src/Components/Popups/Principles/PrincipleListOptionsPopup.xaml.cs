/*
 * A modal options popup for one principle list offers closing it, adding a principle to the list,
 * or deleting the list after a yes/no confirmation. The Delete button appears only when the
 * wrapper allows deletion. Add and confirmed delete both remove this popup before acting. Layout
 * runs at a fixed design width, and the main holder is then scaled to the real width.
 */
using System;
using System.Threading.Tasks;
using Acr.UserDialogs;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Principles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrincipleListOptionsPopup : RPopup
    {
        private readonly PrincipleListWrapper principleListWrapper;

        public PrincipleListOptionsPopup(PrincipleListWrapper principleListWrapper)
        {
            InitializeComponent();

            this.principleListWrapper = principleListWrapper;
            BtnDelete.IsVisible = principleListWrapper.CanDelete;
            MoreOptionsHolder.UpdateSeparator();
        }

        /// <summary>
        /// The returned task is the modal push, so awaiting it does not wait for the user's choice.
        /// </summary>
        public static Task Show(PrincipleListWrapper principleListWrapper)
        {
            return PopupManager.PushModalAsync(new PrincipleListOptionsPopup(principleListWrapper), true);
        }

        private async void BtnClose_Clicked(object sender, EventArgs e)
        {
            await PopupManager.RemovePageAsync(this, true);
        }

        private async void OnBtnAddPrinciple(object sender, EventArgs e)
        {
            // The popup is removed first so the add popup does not open on top of it.
            await PopupManager.RemovePageAsync(this, true);
            await AddPrinciplePopup.ShowForCreate(principleListWrapper, null, null, null);
        }

        private void OnBtnDelete(object sender, EventArgs e)
        {
            ConfirmConfig confirmConfig = new ConfirmConfig()
            {
                OkText = "Yes",
                CancelText = "Not Really",
                Title = "Are you sure that you want to delete this list? All principles from the list will also be deleted!",
                OnAction = OnConfirmedDeleteList
            };

            // Confirm does not block; the answer arrives later through OnConfirmedDeleteList.
            UserDialogs.Instance.Confirm(confirmConfig);
        }

        private async void OnConfirmedDeleteList(bool confirmed)
        {
            // Cancelling leaves the popup open and the list untouched.
            if (confirmed)
            {
                await PopupManager.RemovePageAsync(this, true);
                await PrinciplesModel.Instance.DeletePrinciplesList(principleListWrapper);
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The scale comes from the actual width, but children are laid out at MadeForWidth, so
            // the holder is scaled afterwards to fit.
            double baseShift = ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

            MainHolder.Scale = baseShift;
        }
    }
}
