/*
 * A ContentView form for writing a note. Show resets and fades in the editor, fills it with any
 * existing text, sets the public toggle, and labels the submit button according to whether text
 * was passed. Submit is enabled only when the trimmed text reaches the configured minimum
 * reflection length, and this is rechecked on every text change. Submit disables both buttons and
 * raises OnSubmitClicked, whose handlers can read TextEntry and ToggleState. Skip clears the
 * editor before raising OnSkipClicked.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Messages.AppMechanics;

namespace QuoteTest.Components.Popups.Principles.PreviewPopup.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNoteForm : ContentView
    {
        public event EventHandler OnSkipClicked;
        public event EventHandler OnSubmitClicked;

        public string TitleText
        {
            get { return AddNoteTitle.Text; }
            set { AddNoteTitle.Text = value; }
        }
        public string TextEntry
        {
            get
            {
                // Whitespace-only text trims to an empty string rather than null, so a blank note
                // can surface as either value.
                if (string.IsNullOrEmpty(NoteEditor.Text))
                    return null;
                return NoteEditor.Text.Trim();
            }
        } 
        public bool ToggleState
        {
            get { return IsPublicSwitch.IsToggled; }
        }

        public AddNoteForm()
        {
            InitializeComponent();
        }

        public void Show(string text, bool toggleAvailable, bool toggleState)
        {
            this.IsEnabled = true;
            ReflectionFormHolder.FadeTo(1);

            NoteEditor.Text = text;

            NoteHolder.Opacity = 1;
            NoteHolder.IsVisible = true;

            IsPublicHolder.IsVisible = toggleAvailable;
            IsPublicSwitch.IsToggled = toggleState;

            BtnSubmit.IsEnabled = true;
            // Null text means a new note and shows "Save"; any non-null string, even an empty one,
            // shows "Update".
            BtnSubmit.Text = text != null ? "Update" : "Save";

            Skip.IsEnabled = true;
            Skip.IsVisible = true;
            Skip.Style = App.Current.Resources["ConfirmRButtonStyleSmaller"] as Style;
            BtnSubmit.Style = App.Current.Resources["ConfirmRButtonStyleSmaller"] as Style;

            UpdateBtnSubmit();

            TaskUtil.InvokeOnMainThread(delegate
            {
                NoteEditor.Focus();
            }, 6);
        }

        public void Hide()
        {
            // Only the opacity changes here; the enabled state is reset on the next Show.
            ReflectionFormHolder.FadeTo(0);
        }

        private void ReflectionText_TextChanged(object sender, TextChangedEventArgs e)
        {
            UpdateBtnSubmit();
        }

        private void UpdateBtnSubmit()
        {
            if (string.IsNullOrEmpty(NoteEditor.Text))
            {
                BtnSubmit.IsEnabled = false;
                return;
            }

            var text = NoteEditor.Text.Trim();
            // Example: with a minimum of 10, "  hello  " trims to 5 characters, so submit stays
            // disabled.
            BtnSubmit.IsEnabled = string.IsNullOrEmpty(text) ? false : text.Length < AppMechanics.Instance.principleSettings.minReflectionLength ? false : true;
        }

        private void BtnSubmit_Clicked(object sender, EventArgs e)
        {
            // Both buttons stay disabled until Show runs again, which blocks a second submission.
            BtnSubmit.IsEnabled = false;
            Skip.IsEnabled = false;

            OnSubmitClicked?.Invoke(this, e);
        }

        private void Skip_Clicked(object sender, EventArgs e)
        {
            // After clearing, TextEntry returns null to skip handlers.
            NoteEditor.Text = "";
            OnSkipClicked?.Invoke(this, e);
        }
    }
}
