/*
 * Shows a principle's title in a tappable view: a PrincipleWrapper binding context fills
 * PrincipleText with its Title, and a frame tap animates this view and raises OnTapped.
 */
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models.Principles;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Principles.Renderers
{
    public partial class SelectPrincipleRenderer : ContentView
    {
        public event EventHandler OnTapped;

        public SelectPrincipleRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            PrincipleWrapper principleWrapper = this.BindingContext as PrincipleWrapper;

            // Null or any other context type leaves the previous text in place.
            if(principleWrapper != null)
            {
                UpdateView(principleWrapper);
            }
        }

        private void UpdateView(PrincipleWrapper principleWrapper)
        {
            PrincipleText.Text = principleWrapper.Title;
        }

        private void OnFrameTapped(object sender, EventArgs e)
        {
            // Not awaited, so OnTapped is raised without waiting for the animation.
            AnimationUtils.ButtonClickAnimationAsync(this);

            OnTapped?.Invoke(this, e);
        }
    }
}
