/*
 * Shows the user's principle lists in a collection view bound to the principles model, and opens
 * popups to add a list, add a principle or view one list. The constructor binds the items once and
 * subscribes to the model's add and delete events. Those events only refresh the view. The
 * finalizer removes the subscriptions.
 */
using QuoteTest.Components.Library.Renderers;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities.Extensions;
using System;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Library
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LibraryPrinciplesPage
    {
        public LibraryPrinciplesPage()
        {
            InitializeComponent();

            UpdateView();

            PrinciplesModel.Instance.PrincipleAdded += OnPrincipleAdded;
            PrinciplesModel.Instance.OnPrincipleDeleted += OnPrincipleDeleted;
        }

        /// <summary>
        /// Unsubscribing here takes effect only when the garbage collector finalizes the page, not
        /// when it leaves the screen.
        /// </summary>
        ~LibraryPrinciplesPage()
        {
            PrinciplesModel.Instance.PrincipleAdded -= OnPrincipleAdded;
            PrinciplesModel.Instance.OnPrincipleDeleted -= OnPrincipleDeleted;
        }

        private void OnPrincipleAdded(PrincipleWrapper principleWrapper)
        {
            // The handler ignores the added principle and re-renders every list, since list
            // contents or counts may change.
            ListCollection.Refresh<PrincipleListWrapper>();
        }

        private void OnPrincipleDeleted(PrincipleWrapper principleWrapper)
        {
            ListCollection.Refresh<PrincipleListWrapper>();
        }

        private void UpdateView()
        {
            ListCollection.ItemsSource = PrinciplesModel.Instance.AllMyPrincipleList;
        }

        private async void BtnAddList_Clicked(object sender, EventArgs e)
        {
            // Returns before any popup unless the feature check allows multiple principle lists.
            if (!await ProgressionUtil.CanUseFeature(FeatureId.MultiplePrincipleList, GoPremiumReason.CreatePrincipleList) ) return;
            await AddPrincipleListPopup.Show();
        }

        private async void LibraryPrincipleListRenderer_Clicked(object sender, PrincipleListWrapper list)
        {
            // A click with no list attached opens nothing.
            if (list == null) return;
            await LifePrinciplesPopup.Show(list);
        }

        private async void BtnAddPrinciple_Clicked(object sender, EventArgs e)
        {
            // The popup receives all of the model's lists to choose a target from.
            await AddPrinciplePopup.AddPrincipleWithChoosingList(true, PrinciplesModel.Instance.AllMyPrincipleList, null);
        }
    }
}
