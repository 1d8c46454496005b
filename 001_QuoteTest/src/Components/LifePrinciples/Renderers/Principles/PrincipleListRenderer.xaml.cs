/*
 * Code-behind for the card that shows one principle list. When the binding context becomes a
 * PrincipleListWrapper, the card sets its title and background color resource, and any other
 * context leaves the card as it was. A tap opens the life-principles popup for the bound wrapper.
 */
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Scripts.Models.Principles;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.LifePrinciples.Renderers.Principles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class PrincipleListRenderer : ContentView
	{
		public PrincipleListRenderer()
		{
			InitializeComponent ();
		}

        /// <summary>
        /// Resource keys that lists of any type other than the life-principles type take in turn,
        /// chosen by list Id.
        /// </summary>
        private static readonly string[] BackgroundPossibilities = new string[]
        {
            "ReflectPrimaryColor",
            "ReflectSecondaryColor",
            "ReflectTertiaryColor",
            "ReflectQuadroColor"
        };

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is PrincipleListWrapper principleListWrapper)
            {
                UpdateView(principleListWrapper);
            }
        }

        private void UpdateView(PrincipleListWrapper principleListWrapper)
        {
            NameLabel.Text = principleListWrapper.Title;

            if (principleListWrapper.Type == PrincipleListWrapper.LifePrinciplesType)
            {
                MainFrame.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryColor");
            }
            else {
                // Id modulo the array length picks the key; for example, Id 6 gives 6 % 4 = 2,
                // ReflectTertiaryColor. As a dynamic resource, the color follows later changes to
                // that resource.
                MainFrame.SetDynamicResource(BackgroundColorProperty, BackgroundPossibilities[principleListWrapper.Id % BackgroundPossibilities.Length]);
            }
        }

        private async void OnTapped(object sender, EventArgs e)
        {
            if (BindingContext is PrincipleListWrapper principleListWrapper)
            {
                await LifePrinciplesPopup.Show(principleListWrapper);
            }
        }
    }
}
