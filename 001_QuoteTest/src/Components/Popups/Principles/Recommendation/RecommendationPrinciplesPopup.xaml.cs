/*
 * A modal popup that lists recommended principles, lets the user pick at most one, and passes the
 * pick to a callback. Show builds and pushes it on the main thread. The constructor wraps each
 * principle in a row model that starts unselected. Row clicks toggle a single shared selection and
 * refresh the rows. The choose button is enabled only while something is selected, and pressing it
 * calls the callback before the popup removes itself.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using QuoteTest.Scripts.Models.Principles;
using System;
using System.Linq;
using System.Collections.Generic;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Login.Renderers;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;

namespace QuoteTest.Components.Popups.Principles.Recommendation
{
    public partial class RecommendationPrinciplesPopup : RPopup
    {
        private readonly List<PrincipleWrapper> recommendedPrinciples;
        private readonly Action<PrincipleWrapper> onSelected;
        private RegistrationPrincipleData selectedPrinciple;

        public RecommendationPrinciplesPopup(List<PrincipleWrapper> recommendedPrinciples, Action<PrincipleWrapper> onSelected)
        {
            InitializeComponent();
            this.recommendedPrinciples = recommendedPrinciples;
            this.onSelected = onSelected;
            UpdateView();
        }

        private void UpdateView()
        {
            PrincipleList.ItemsSource = recommendedPrinciples.Select(p => new RegistrationPrincipleData(p, false, false));
            UpdateChooseButton();
        }

        public static Task Show(List<PrincipleWrapper> recommendedPrinciples, Action<PrincipleWrapper> onSelected)
        {
            // The popup is built and pushed on the main thread. The returned task completes once
            // the push has finished, not when the popup closes.
            return Device.InvokeOnMainThreadAsync(() =>
            {
                return PopupManager.PushModalAsync(new RecommendationPrinciplesPopup(recommendedPrinciples, onSelected), true);
            });
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Children are laid out at the fixed design width, and MainHolder is then scaled to
            // fit. Height is divided by the scale so the scaled content still spans the real
            // height: with scale 2 and height 1000, layout uses 500, drawn as 1000.
            var scale = ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
            MainHolder.ScaleX = scale;
            MainHolder.ScaleY = scale;
        }

        private void RegistrationPrincipleRenderer_OnClicked(object sender, RegistrationPrincipleData e)
        {
            // Clicking the already selected row clears the selection.
            if (e == selectedPrinciple)
            {
                e.IsSelected = false;
                selectedPrinciple = null;
            }
            else
            {
                // The previous row is unmarked first, so at most one row has IsSelected set.
                if (selectedPrinciple != null)
                    selectedPrinciple.IsSelected = false;
                selectedPrinciple = e;
                selectedPrinciple.IsSelected = true;
            }
            // Renderers are redrawn so the changed IsSelected flags show on screen.
            PrincipleList.RefreshRenderers();
            UpdateChooseButton();
        }

        private void UpdateChooseButton()
        {
            BtnSelect.IsEnabled = selectedPrinciple != null;
        }

        private async void BtnSelect_Clicked(object sender, EventArgs e)
        {
            // The button is enabled only when selectedPrinciple is set. The callback runs before
            // the popup is removed.
            onSelected?.Invoke(selectedPrinciple.PrincipleWrapper);
            await PopupManager.RemovePageAsync(this, true);
        }
    }
}
