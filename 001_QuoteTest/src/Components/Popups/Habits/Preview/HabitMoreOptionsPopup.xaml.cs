/*
 * Shows a modal popup of extra actions for one habit: edit hands the habit to the custom-habit
 * popup, and delete goes through a yes/no confirmation before the habit model removes it. After a
 * confirmed delete, this popup closes and so does any open habit preview popup. Children are laid
 * out at a fixed design width and then scaled to the real width.
 */
using Acr.UserDialogs;
using QuoteTest.Components.Popups.Habits.Creating;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Utilities;
using System;
using System.Threading.Tasks;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Habits.Preview
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HabitMoreOptionsPopup : RPopup
    {
        /// <summary>
        /// The habit that every option acts on; set once in the constructor.
        /// </summary>
        private readonly HabitWrapper habitWrapper;

        public HabitMoreOptionsPopup(HabitWrapper habitWrapper)
        {
            InitializeComponent();
            this.habitWrapper = habitWrapper;
            MoreOptionsHolder.UpdateSeparator();
        }

        public static Task Show(HabitWrapper habitWrapper)
        {
            return PopupManager.PushModalAsync(new HabitMoreOptionsPopup(habitWrapper), true);
        }

        private async void EditOption_OnOnTapped(object sender, EventArgs e)
        {
            Close(true);
            await CreateCustomHabitPopup.ShowForEdit(habitWrapper);
        }

        private void DeleteIcon_OnOnTapped(object sender, EventArgs e)
        {
            // Only habits with IsDefaultType true reach the confirmation; all others get an info
            // toast and the popup closes without deleting.
            if (habitWrapper.IsDefaultType)
            {
                UserDialogs.Instance.Confirm(new ConfirmConfig
                {
                    OkText = "Yes",
                    CancelText = "No",
                    Message = "Are you sure want to delete this habit?",
                    Title = "Please Confirm",
                    OnAction = OnDeleteConfirmResponse,
                });

                return;
            }

            Toast.ShowInfo("You can not delete this habit. We think that this habit is really important and easy to complete.", null);
            Close(true);
        }

        public async void OnDeleteConfirmResponse(bool confirmed)
        {
            if (confirmed)
            {
                // Disables the popup while the delete is awaited, so its options can't be tapped
                // again in the meantime.
                IsEnabled = false;

                await HabitModel.Instance.DeleteHabit(habitWrapper);

                Close(true);

                // Also closes the preview popup if one is open; the null-conditional makes this do
                // nothing otherwise.
                PopupManager.FindOpenedPopup<HabitPreviewPopup>()?.Close(true);
            }
        }

        private void BtnClose_OnClicked(object sender, EventArgs e)
        {
            Close(true);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double scaleFactor = ViewUtility.CalculateScaleForWidth(width);
            // Lays out children at the fixed design width, then scales the holder by the factor
            // computed from the actual width.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

            MainHolder.Scale = scaleFactor;
        }
    }
}
