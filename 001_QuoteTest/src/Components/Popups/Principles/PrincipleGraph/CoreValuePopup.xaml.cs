/*
 * Shows a popup about a single core value. The constructor stores the value, puts it in two labels
 * and fills a carousel with two entries, a description and other core values, each tagged with
 * that same value. The static Show method builds the popup and pushes it through PopupManager on
 * the main thread. Two buttons open more content, a quotes playlist or a list of principles, each
 * only after ProgressionUtil.CanUseFeature allows that feature. Layout runs at a fixed design
 * width, and MainHolder is scaled to the real width.
 */
using PanCardView;

using QuoteTest.Components.Popups.Elements;
using QuoteTest.Components.Popups.Principles.PrincipleGraph.Renderers;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Utilities;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Payments;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace QuoteTest.Components.Popups.Principles.PrincipleGraph
{
    public partial class CoreValuePopup : RPopup
    {
        private string masterCoreValue;
        public CoreValuePopup (string masterCoreValue)
        {
            InitializeComponent ();
            this.masterCoreValue = masterCoreValue;
            // UpdateView reads masterCoreValue, so it must run only after the field is set.
            UpdateView ();
        }
        
        private void UpdateView ()
        {
            CoreValueLabel.Text = masterCoreValue;
            CoreValueExploreLabel.Text = "Explore " + masterCoreValue;

            InitCarousel ();
        }

        private void InitCarousel ()
        {
            // The order items are added sets the carousel order, so the description entry comes
            // first.
            var items = new List<QuoteTest.Components.Popups.Principles.PrincipleGraph.Renderers.CoreValueCarouselRenderer.CoreValueCarouselData> ();
            items.Add (new QuoteTest.Components.Popups.Principles.PrincipleGraph.Renderers.CoreValueCarouselRenderer.CoreValueCarouselData () { masterCoreValue = masterCoreValue, Type = QuoteTest.Components.Popups.Principles.PrincipleGraph.Renderers.CoreValueCarouselRenderer.CoreValueCarouselDataType.Description });
            items.Add (new QuoteTest.Components.Popups.Principles.PrincipleGraph.Renderers.CoreValueCarouselRenderer.CoreValueCarouselData () { masterCoreValue = masterCoreValue, Type = QuoteTest.Components.Popups.Principles.PrincipleGraph.Renderers.CoreValueCarouselRenderer.CoreValueCarouselDataType.OtherCoreValues });

            // Assigning a new list replaces any items the carousel held before.
            CoreValueCarousel.ItemsSource = items;
        }
        
        public static Task Show (string masterCoreValue)
        {
            // The popup is built and pushed on the main thread; Show completes once the push has
            // finished, not when the popup is dismissed.
            return Device.InvokeOnMainThreadAsync (() =>
            {
                return PopupManager.PushModalAsync (new CoreValuePopup (masterCoreValue), true);
            });
        }

        async void BtnClose_Clicked (object sender, EventArgs e)
        {
            // Close the popup
            await PopupManager.RemovePageAsync (this, true);
        }

        async void OnQuotesClicked (object sender, EventArgs e)
        {
            // When CanUseFeature returns false, nothing opens.
            if (await ProgressionUtil.CanUseFeature (FeatureId.ExploreCoreValueQuotes, GoPremiumReason.ExploreCoreValuesQuotes))
            {
                await PlaylistUtil.OpenCoreValuePlaylistPopup (masterCoreValue);
            }
        }

        async void OnPrinciplesClicked (object sender, EventArgs e)
        {
            if (await ProgressionUtil.CanUseFeature (FeatureId.ExploreCoreValuePrinciples, GoPremiumReason.ExploreCoreValues))
            {
                LoadingPopupPage loadingPage = new LoadingPopupPage ("Loading principles...");
                // A loading popup covers the wait for GetCollection.
                await PopupManager.PushModalAsync (loadingPage, true);

                PrincipleListWrapper principleListWrapper = await PrinciplesModel.Instance.GetCollection (masterCoreValue);

                // The loading page is removed before the null check, so it closes whether or not a
                // collection came back. A null result opens nothing.
                await PopupManager.RemovePageAsync (loadingPage, true);

                if (principleListWrapper != null)
                {
                    await LifePrinciplesPopup.Show (principleListWrapper);
                }
            }
        }

        protected override void LayoutChildren (double x, double y, double width, double height)
        {
            // The scale comes from the real width, but the base layout then runs at
            // ViewUtility.MadeForWidth. Children therefore always lay out at the design width, and
            // MainHolder.Scale resizes them to fit.
            double scale = ViewUtility.CalculateScaleForWidth (width);

            base.LayoutChildren (x, y, ViewUtility.MadeForWidth, height);

            MainHolder.Scale = scale;
        }
    }
}
