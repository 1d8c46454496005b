/*
 * Shows one principle in a list: the bound PrincipleWrapper is passed to the inner component and
 * decides the frame color. Tapping plays a click animation and then tries a reflection through
 * ReflectUtil.
 */
using System;
using QuoteTest.Components.Principles;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static QuoteTest.Components.Utilities.AnimationUtils;

namespace QuoteTest.Components.HomePage.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReflectionListRenderer : ContentView, IRefreshableRenderer
    {
        public ReflectionListRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            UpdateView();
        }

        private void UpdateView()
        {
            // A binding context that is not a PrincipleWrapper changes nothing, so the previous
            // display stays as it was.
            if (BindingContext is PrincipleWrapper principleWrapper)
            {
                PrincipleComponent.BindingContext = principleWrapper;
                UpdateFrameBackground(principleWrapper);
            }
        }

        private void UpdateFrameBackground(PrincipleWrapper principleWrapper)
        {
            // SetDynamicResource looks the color up by resource key, so a change to that resource
            // later also updates the frame.
            if (principleWrapper.CanReflect() && !principleWrapper.IsSkipped())
            {
                MainFrame.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryColor");
            }
            else
            {
                MainFrame.SetDynamicResource(BackgroundColorProperty, "PrincipleReflectFrameColor");
            }
        }

        private async void OnTapped(object sender, EventArgs e)
        {
            ButtonClickAnimation(this);

            if (BindingContext is PrincipleWrapper principleWrapper)
                await ReflectUtil.TryToReflect(principleWrapper);
        }

        /// <summary>
        /// Re-reads the wrapper's state when it changes without a new binding context being set.
        /// </summary>
        public void Refresh()
        {
            UpdateView();
        }
    }
}
