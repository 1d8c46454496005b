/*
 * Runs a first-run tutorial step where the user picks core values from a list and may continue
 * once enough are chosen. Prepare sets the requirement text and hides the list, then Show builds
 * the item list, keeping only names that pass validation, and fades it in. Each tap toggles an
 * item in the selected list and refreshes the Next button, whose state depends on that list's
 * count against the tutorial's required number. On leaving, BeforeHide hands the selection to the
 * tutorial data, and AfterHide detaches the list and may open a payment popup.
 */
using System;
using System.Collections.Generic;
using QuoteTest.Components.Login.Renderers;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Messages.AppMechanics;
using System.Threading.Tasks;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Payments;

namespace QuoteTest.Components.Ftue.Steps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChooseCoreValuesStep
    {
        public bool ShowFtueCoreValues { get; set; } = true;
        public ChooseCoreValuesStep()
        {
            InitializeComponent();
            // The list shows this single entry until Show replaces the source with the built
            // items.
            CollectionViewCoreValuesList.ItemsSource = new List<string> { "Integrity" };
        }

        ~ChooseCoreValuesStep()
        {
        }

        public List<CoreValueRegistrationData> selectedCoreValeus = new List<CoreValueRegistrationData>();

        public override void Prepare(object context, int stepIndex)
        {
            base.Prepare(context, stepIndex);
            // With NumOfNeededCoreValues of 3, the text becomes "Choose **at least** 3 core
            // values" before formatting is applied.
            ConditionLabel.FormattedText = Utilities.Labels.LabelUtils.GetFormattedString("Choose **at least** {0} core values".SwapPlaceholders(AppMechanics.Instance.tutorialSettings.NumOfNeededCoreValues), ConditionLabel);
            // The list starts invisible so Show can fade it in after filling it.
            CollectionViewCoreValuesList.Opacity = 0;
        }
        private List<CoreValueRegistrationData> dataProvider = new List<CoreValueRegistrationData>();
        
        public override async void Show(object ftueData)
        {
            base.Show(ftueData);
            await Task.Delay(50);
            List<string> coreValuesList = null;
            // The flag defaults to true, so the tutorial's own pool is used unless a caller turns
            // it off.
            if (ShowFtueCoreValues)
            {
                coreValuesList = AppMechanics.Instance.tutorialSettings.CoreValuesPool;
            }
            else
            {
                coreValuesList = CoreValueUtils.GetAllCoreValuesSorted();
            }
            for (int i = 0; i < coreValuesList.Count; i++)
            {
                var name = coreValuesList[i];
                // Invalid names are reported and left out, so the list can be shorter than the
                // source.
                if (CoreValueUtils.IsValid(name))
                {
                    dataProvider.Add(new CoreValueRegistrationData
                    {
                        CoreValueName = name,
                        IsSelected = false
                    });
                }
                else
                {
                    AnalyticsTracker.TrackError(new Exception("Invalid core value in ftue {0}".SwapPlaceholders(name)), "Invalid core value in ftue {0}".SwapPlaceholders(name));
                }
            }

            CollectionViewCoreValuesList.ItemsSource = dataProvider;
            await Task.Delay(10);
            CollectionViewCoreValuesList.FadeTo(1, 250);
            UpdateShadows(0, 0);

            UpdateButton();
        }


        private void RegistrationCoreValueRenderer_OnClicked(object sender, CoreValueRegistrationData e)
        {
            // The list is updated before IsSelected flips, so the current flag tells whether the
            // item is already in the list.
            if(e.IsSelected)
            {
                selectedCoreValeus.Remove(e);
            }
            else
            {
                selectedCoreValeus.Add(e);
            }

            e.IsSelected = !e.IsSelected;
            (sender as RegistrationCoreValueRenderer)?.UpdateView();
            UpdateButton();
        }

        public override void BeforeHide(object context)
        {
            base.BeforeHide(context);
            if (context is FtueData ftueData)
            {
                // The same list instance is handed over, not a copy.
                ftueData.SelectedCoreValeus = selectedCoreValeus;
            }
        }
        public override void AfterHide(object context)
        {
            base.AfterHide(context);
            CollectionViewCoreValuesList.ItemsSource = null; // trap it for gc
            GarbageCollectorsUtil.CleanAllOnMainThread();
            // The popup opens only when the setting is on and prices have loaded.
            if (SettingsModel.Instance.DynamicSettings.ShowGoPremiumPopupInFunnel && PaymentModel.Instance.PricesLoaded)
            {
                PaymentConversionPopup.Show(SettingsModel.Instance.DynamicSettings.ForceTrialInFunnel, GoPremiumReason.FtueOffer);
            }
        }

        private void UpdateButton()
        {
            int selected = selectedCoreValeus.Count;
            int total = AppMechanics.Instance.tutorialSettings.NumOfNeededCoreValues;
            // With 3 needed, 2 selected leaves the button disabled with "Selected (2/3)", and 3
            // selected enables it with "Done (3/3)".
            if (selected >= total)
            {
                BtnNext.IsEnabled = true;
                BtnNext.Text = "Done ({0}/{1})".SwapPlaceholders(selected, total);
            }
            else
            {
                BtnNext.IsEnabled = false;
                BtnNext.Text = "Selected ({0}/{1})".SwapPlaceholders(selected, total);
            }
        }

        protected override View BtnNextView => BtnNext;

        private void BtnNext_Clicked(object sender, EventArgs e)
        {
            Next();
        }

        private void UpdateShadows(int firstFullyVisibleItemIndex, int lastFullyVisibleItemIndex)
        {
            // With 10 items, the bottom shadow shows while the last fully visible index is below
            // 8. The call in Show passes 0, so it shows whenever there are more than two items.
            BottomShadow.IsVisible = lastFullyVisibleItemIndex < dataProvider.Count - 2;
            // The top shadow appears only once the first fully visible index passes 1.
            TopShadow.IsVisible = dataProvider.Count > 0 && firstFullyVisibleItemIndex > 1;
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // The content keeps a fixed design width and is scaled to fit the real width instead
            // of being laid out again.
            double scale = ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren(x, y, width, height);
            ContentHolder.WidthRequest = ViewUtility.MadeForWidth;
            ContentHolder.Scale = scale;
            BtnNext.Scale = scale;
        }

        private void CollectionViewCoreValuesList_Scrolled(object sender, ItemsViewScrolledEventArgs e)
        {
            // Recomputes both shadows from the visible range on every scroll event.
            UpdateShadows(CollectionViewCoreValuesList.GetFirstFullyVisibleItemIndex(), CollectionViewCoreValuesList.GetLastFullyVisibleItemIndex());
        }
    }
}
