/*
 * Shows a popup of edit, share, delete and copy actions for one principle. The constructor shows
 * or hides each option from the wrapper's flags. Edit, share and confirmed delete close the popup
 * first and then report the choice through the callback. Copy opens the add-principle flow
 * directly instead. Layout happens at a fixed design width, and the result is scaled to the real
 * width.
 */
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using Acr.UserDialogs;
using Xamarin.Forms;

namespace QuoteTest.Components.Popups.Principles
{
    public partial class PrinciplePreviewMoreOptionsPopup : PopupPage
    {
        /// <summary>
        /// May be null; every invocation uses ?. so a missing callback just skips the report.
        /// </summary>
        Action<PrincipleOptionType> callback;
        PrincipleWrapper principleWrapper;

        public enum PrincipleOptionType
        {
            Edit,
            Share,
            Delete,
            Copy
        }

        public PrinciplePreviewMoreOptionsPopup(PrincipleWrapper source, Action<PrincipleOptionType> callback)
        {
            InitializeComponent();
            this.callback = callback;
            principleWrapper = source;
            // Edit follows CanEdit, delete appears only for the user's own principles, and copy
            // appears only for other people's principles.
            EditOption.IsVisible = source.CanEdit;
            DeleteIcon.IsVisible = principleWrapper.IsMyPrinciple;
            CopyOption.IsVisible = !source.IsMyPrinciple;
            // Runs after all visibility toggles so the holder sees the final set of visible
            // options.
            MoreOptionsHolder.UpdateSeparator();
        }

        /// <summary>
        /// The page is built and pushed on the main thread. The returned
        /// task completes once the push has been started, not when the push finishes.
        /// </summary>
        public static Task Show(PrincipleWrapper source, Action<PrincipleOptionType> callback)
        {
            return Device.InvokeOnMainThreadAsync(() =>
            {
                PopupManager.PushModalAsync(new PrinciplePreviewMoreOptionsPopup(source, callback), true);
            });
        }
        async void BtnClose_Clicked(System.Object sender, System.EventArgs e)
        {
            await PopupManager.RemovePageAsync(this, true);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The scale comes from the real width, but children are laid out at
            // ViewUtility.MadeForWidth, and MainHolder is then scaled to fit.
            double scale = ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            MainHolder.Scale = scale;
        }

        async void OnEditClicked(System.Object sender, System.EventArgs e)
        {
            // The popup is awaited off the stack before the callback runs, so the caller acts with
            // the popup already gone.
            await PopupManager.RemovePageAsync(this, true);
            callback?.Invoke(PrincipleOptionType.Edit);
        }

        async void OnShareClicked(System.Object sender, System.EventArgs e)
        {
            await PopupManager.RemovePageAsync(this, true);
            callback?.Invoke(PrincipleOptionType.Share);
        }

        void OnDeleteClicked(System.Object sender, System.EventArgs e)
        {
            // Mood principles are never deleted: a toast explains why, the popup closes, and the
            // callback is not invoked.
            if (principleWrapper.IsMoodPrinciple)
            {
                Toast.ShowInfo("You can not delete this Principle. We think that this Principle is mandatory for any progress.", null);
                PopupManager.RemovePageAsync(this, true);
                return;
            }

            ConfirmConfig confirm = new ConfirmConfig();
            confirm.OkText = "Yes";
            confirm.CancelText = "Not Really";
            confirm.Title = "Delete Principle?";
            confirm.Message = "Are you sure that you want to delete this Principle?";
            // The habit warning is appended only when the principle has at least one habit.
            if (principleWrapper.Habits.Count > 0)
            {
                confirm.Message += " You will also delete all habits from this Principle!";
            }
            // Confirm does not block, and the answer arrives later in
            // OnConfirmedToDeletePrinciple.
            confirm.OnAction = OnConfirmedToDeletePrinciple;
            UserDialogs.Instance.Confirm(config: confirm);
        }

        async void OnConfirmedToDeletePrinciple(bool confirmed)
        {
            // On cancel nothing happens and the popup stays open.
            if (confirmed)
            {
                await PopupManager.RemovePageAsync(this, true);
                callback?.Invoke(PrincipleOptionType.Delete);
            }
        }

        async void CopyOption_OnTapped(System.Object sender, System.EventArgs e)
        {
            await PopupManager.RemovePageAsync(this, true);
            // No callback is invoked here. The null is cast so the call picks the overload whose
            // last parameter is Action<PrincipleWrapper>.
            await AddPrinciplePopup.AddPrincipleWithChoosingList(true, PrinciplesModel.Instance.AllMyPrincipleList, principleWrapper, (Action<PrincipleWrapper>)null);
        }
    }
}
