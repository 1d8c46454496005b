/*
 * Renders one habit note, showing its description, creation date and vote and comment counts; the
 * counts are visible only for public notes. The note arrives through the HabitNote property or the
 * binding context. Each assignment calls Refresh, which redraws every label unless the note is
 * null. Edit taps are passed on to OnEditClicked listeners, and delete taps ask for confirmation
 * before handing the note to HabitModel.Instance. Highlight briefly flashes the description
 * background.
 */
using System;
using Acr.UserDialogs;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.Image;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Utilities;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Habits.Preview.Tabs.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HabitNoteRenderer : IRefreshableRenderer
    {
        /// <summary>
        /// Stays null until a note is assigned; while null, Refresh draws nothing.
        /// </summary>
        private HabitNoteWrapper habitNote;

        public event EventHandler<HabitNoteWrapper> OnEditClicked;

        public HabitNoteRenderer()
        {
            InitializeComponent();
        }

        public HabitNoteWrapper HabitNote
        {
            get => habitNote;
            set
            {
                habitNote = value;
                Refresh();
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A binding context that is not a HabitNoteWrapper sets the note to null, so the view
            // keeps its previous contents instead of clearing.
            HabitNote = BindingContext as HabitNoteWrapper;
        }

        private void UpdateView()
        {
            UpdateReflectionText();
            UpdateTimestamp();
            UpdateSocialStatus();
            // Runs last and hides the whole holder when the description is null or empty.
            UpdateReflectionTextHolder();
        }

        private void UpdateReflectionText()
        {
            ReflectionText.Text = habitNote.Description;
        }

        private void UpdateReflectionTextHolder()
        {
            ReflectionTextHolder.IsVisible = !string.IsNullOrEmpty(habitNote.Description);
        }

        private void UpdateTimestamp()
        {
            // CreatedTimestamp is read as Unix time and shown as the full month name, a two-digit
            // day and a four-digit year.
            ReflectionTime.Text = $"{TimeUtil.UnixTimeStampToDateTime(habitNote.CreatedTimestamp):MMMM dd, yyyy}";
        }

        private void UpdateSocialStatus()
        {
            VoteLabel.Text = habitNote.Votes.ToString();
            CommentLabel.Text = habitNote.NumOfComments.ToString();
            VoteHolder.IsVisible = habitNote.IsPublic;
            CommentHolder.IsVisible = habitNote.IsPublic;
        }

        private void EditIcon_OnTapped(object sender, EventArgs e)
        {
            // Sends the current note, which is null if none was ever set.
            OnEditClicked?.Invoke(this, habitNote);
        }

        private void DeleteIcon_OnOnTapped(object sender, EventArgs e)
        {
            UserDialogs.Instance.Confirm(new ConfirmConfig
            {
                OkText = "Yes",
                CancelText = "No",
                Message = "Are you sure want to delete this note?",
                Title = "Please Confirm",
                OnAction = OnDeleteConfirmResponse
            });
        }

        private async void OnDeleteConfirmResponse(bool confirmed)
        {
            if (confirmed)
            {
                // A "No" answer does nothing; the model performs the actual deletion.
                HabitModel.Instance.DeleteHabitNote(habitNote);
            }
        }

        public void Refresh()
        {
            if (habitNote != null)
            {
                UpdateView();
            }
        }

        public void Highlight()
        {
            var currentColor = ReflectionText.BackgroundColor;

            // Switches to the theme resource first, then animates back to the saved color over
            // 1000 ms.
            ReflectionText.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryVariant");

            AnimationUtils.ChangeBackgroundColorTo(ReflectionText, currentColor, 1000U);
        }
    }
}
