/*
 * Shows the principles section. Its constructor subscribes to the PrinciplesModel singleton's
 * list-added and list-deleted events, then fills the principle list and the description label.
 * Each list change rebuilds the list's ItemsSource from scratch. The button handlers check feature
 * access through ProgressionUtil.CanUseFeature before opening a popup. Unsubscribe is called from
 * the finalizer.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.DecisionMaking;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Components.ReflectPrinciplesApp.Popups.WisdomsCorner;
using QuoteTest.Components.Utilities.Labels;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.LifePrinciples
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LifeJourneyView : ContentView
    {
        public LifeJourneyView()
        {
            InitializeComponent();
            // Subscribing before the first UpdateView means any list change made after
            // construction is shown.
            Subscribe();
            UpdateView();
        }

        ~LifeJourneyView()
        {
            Unsubscribe();
        }

        private void Subscribe()
        {
            PrinciplesModel.Instance.OnDeletedList += OnListDeleted;
            PrinciplesModel.Instance.PrincipleListAdded += OnListAdded;
        }

        private void Unsubscribe()
        {
            PrinciplesModel.Instance.OnDeletedList -= OnListDeleted;
            PrinciplesModel.Instance.PrincipleListAdded -= OnListAdded;
        }

        /// <summary>
        /// Both handlers ignore the wrapper argument and rebuild the whole list from the model.
        /// </summary>
        private void OnListDeleted(PrincipleListWrapper principleListWrapper)
        {
            UpdatePrinciplesList();
        }

        private void OnListAdded(PrincipleListWrapper principleListWrapper)
        {
            UpdatePrinciplesList();
        }

        private void UpdateView()
        {
            UpdatePrinciplesList();
            UpdatePrinciplesDescription();
        }

        private void UpdatePrinciplesDescription()
        {
            PrincipleDescription.FormattedText =
                LabelUtils.GetFormattedString("**Principles** are your laws that you do not want to break.\n**Habits** are the manifestation of your Principles.", PrincipleDescription);
            // The spans from GetFormattedString get the color through a dynamic resource, so they
            // follow later changes to DefaultTextColor. This loop must run after FormattedText is
            // assigned, or it would style the old spans.
            foreach (var span in PrincipleDescription.FormattedText.Spans)
            {
                span.SetDynamicResource(Span.TextColorProperty, "DefaultTextColor");
            }
        }

        private async void OnWisdomCornerClicked(object sender, EventArgs e)
        {
            if (await ProgressionUtil.CanUseFeature(FeatureId.WisdomCorner, GoPremiumReason.WisdomCorner))
            {
                await WisdomsCornerPopup.Show();
            }
        }

        private async void OnDecionMakingClicked(object sender, EventArgs e)
        {
            // If access is refused, the handler stops here without a message of its own.
            if (!await ProgressionUtil.CanUseFeature(FeatureId.DecisionMaking, GoPremiumReason.DecisionMaking))
            {
                return;
            }
            
            // When CanUse returns false, a toast is shown in place of the popup.
            if (DecisionMakingModel.Instance.CanUse())
            {
                await DecisionMakingPopup.Show();
            }
            else
            {
                await Toast.ShowAlert("You do not have any principles, to validate your decision!", null);
            }
        }

        private async void OnReflectPrinciplesClicked(object sender, EventArgs e)
        {
            await ReflectUtil.TryToReflect(false);
        }

        private void UpdatePrinciplesList()
        {
            var items = new List<object>();
            // A leading true entry comes before the lists. Two lists give three items: true,
            // list1, list2. With no lists the source still holds that one entry.
            items.Add(true);
            items.AddRange(PrinciplesModel.Instance.AllMyPrincipleList);
            PrincipleList.ItemsSource = items;
        }

        private async void AddPrincipleButton_OnOnTapped(object sender, EventArgs e)
        {
            await AddPrinciplePopup.AddPrincipleWithChoosingList(true, PrinciplesModel.Instance.AllMyPrincipleList, null);
        }
    }
}
