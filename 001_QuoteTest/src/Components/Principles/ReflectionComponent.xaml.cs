/*
 * Shows one principle reflection as a card. Setting Reflection, directly or through the binding
 * context, stores the wrapper and writes its text, creation date, vote and comment counts and icon
 * visibility into the XAML controls. Edit taps go to OnEditClicked listeners. Delete taps ask for
 * confirmation and then pass the reflection to PrinciplesModel. Refresh redraws from the stored
 * wrapper, and Highlight briefly tints the text background.
 */
using System;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Acr.UserDialogs;

namespace QuoteTest.Components.Principles
{
    public partial class ReflectionComponent : ContentView, IRefreshableRenderer
    {
        private PrincipleReflectionWrapper reflection;

        public ReflectionComponent()
        {
            InitializeComponent();
        }

        public PrincipleReflectionWrapper Reflection
        {
            get => reflection;
            set
            {
                reflection = value;
                // Redraws at once; assigning null keeps the controls showing their last content,
                // because Refresh skips a null reflection.
                Refresh();
            }
        }

        public event EventHandler<PrincipleReflectionWrapper> OnEditClicked;

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any binding context that is not a PrincipleReflectionWrapper turns into null here.
            Reflection = BindingContext as PrincipleReflectionWrapper;
        }

        private void UpdateView()
        {
            UpdateReflectionText();
            UpdateTimestamp();
            UpdateSocialStatus();
            UpdateReflectionTextHolder();
            // Runs after UpdateSocialStatus, so its EditIcon settings are the last ones written;
            // both show edit only for the user's own principle.
            UpdateDeleteButton();
        }

        private void UpdateReflectionText()
        {
            ReflectionText.Text = reflection.Description;
        }

        private void UpdateReflectionTextHolder()
        {
            ReflectionTextHolder.IsVisible = !string.IsNullOrEmpty(reflection.Description);
        }

        private void UpdateTimestamp()
        {
            // The Unix timestamp is converted and formatted in the current culture, for example
            // "March 05, 2021".
            ReflectionTime.Text = string.Format("{0:MMMM dd, yyyy}", 
                TimeUtil.UnixTimeStampToDateTime(reflection.CreatedTimestamp));
        }

        private void UpdateDeleteButton()
        {
            if (reflection.PrincipleWrapper != null && reflection.PrincipleWrapper.IsMyPrinciple)
            {
                EditIcon.HorizontalOptions = LayoutOptions.End;
                DeleteIcon.IsVisible = true;
            }
            else
            {
                // With both icons hidden, EndAndExpand lets the edit slot take the remaining row
                // space.
                EditIcon.HorizontalOptions = LayoutOptions.EndAndExpand;
                EditIcon.IsVisible = false;
                DeleteIcon.IsVisible = false;
            }
        }

        private void UpdateSocialStatus()
        {
            VoteLabel.Text = reflection.Votes.ToString();
            CommentLabel.Text = reflection.NumOfComments.ToString();
            // Counts are filled in for private reflections too, but their holders stay hidden
            // unless ReflectionPublic is set.
            VoteHolder.IsVisible = reflection.ReflectionPublic;
            CommentHolder.IsVisible = reflection.ReflectionPublic;
            EditIcon.IsVisible = reflection.PrincipleWrapper != null && reflection.PrincipleWrapper.IsMyPrinciple;
        }

        void EditIcon_OnTapped(object sender, EventArgs e)
        {
            OnEditClicked?.Invoke(this, reflection);
        }

        void DeleteIcon_OnOnTapped(object sender, EventArgs e)
        {
            UserDialogs.Instance.Confirm(new ConfirmConfig()
            {
                OkText = "Yes",
                CancelText = "No",
                Message = "Are you sure want to delete this note?",
                Title = "Please Confirm",
                OnAction = OnDeleteConfirmResponse
            });
        }

        async void OnDeleteConfirmResponse(bool confirmed)
        {
            if (confirmed)
            {
                // Runs only on "Yes"; this view does not remove or hide itself here.
                PrinciplesModel.Instance.DeleteReflection(reflection);
            }
        }

        public void Refresh()
        {
            if (reflection != null)
            {
                UpdateView();
            }
        }

        public void Highlight()
        {
            var originalColor = ReflectionText.BackgroundColor;
            // The text background first takes the theme color, then animates back to its previous
            // color over a duration of 1000.
            ReflectionText.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryVariant");
            AnimationUtils.ChangeBackgroundColorTo(ReflectionText, originalColor, 1000, null);
        }
    }
}
