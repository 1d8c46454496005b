/*
 * Displays a journal entry's principle title and reflection note from its binding context,
 * refreshing whenever that context changes, and opens a principle preview popup when tapped.
 */
using System;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Scripts.Models.Principles;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Journal.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class JournalPrincipleReflectionRenderer : ContentView, Utilities.IRefreshableRenderer
    {
        public JournalPrincipleReflectionRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Refreshing here keeps the labels in step with each newly bound item; a context that
            // is not a PrincipleReflectionWrapper is ignored and leaves the old text in place.
            Refresh();
        }

        private void UpdateView(PrincipleReflectionWrapper principleReflectionWrapper)
        {
            // Without a PrincipleWrapper the title label keeps whatever it last showed, while the
            // note is always overwritten.
            if (principleReflectionWrapper.PrincipleWrapper != null)
                PrincipleText.Text = principleReflectionWrapper.PrincipleWrapper.Title;

            PrincipleNote.Text = principleReflectionWrapper.Description;
        }

        public void Refresh()
        {
            if (BindingContext is PrincipleReflectionWrapper principleReflectionWrapper)
                UpdateView(principleReflectionWrapper);
        }

        /// <summary>
        /// Tapping does nothing unless the bound reflection has a principle; otherwise the popup
        /// slides in from the right with the note highlighted and the reflection passed along.
        /// </summary>
        private async void OnTapped(object sender, EventArgs e)
        {
            if (BindingContext is PrincipleReflectionWrapper principleReflectionWrapper &&
                principleReflectionWrapper.PrincipleWrapper != null)
            {
                await PrinciplePreviewPopup.Show(principleReflectionWrapper.PrincipleWrapper,
                    MoveAnimationOptions.Right, Popups.Principles.PreviewPopup.NoteStatus.Highlight, principleReflectionWrapper, true);
            }
        }
    }
}
