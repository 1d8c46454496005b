/*
 * Shows a popup for choosing a core value for a principle, used either to create a principle or to
 * change the value of an existing one. The constructor stores its inputs, shows any current
 * selection and builds the list's items from the sorted core values, with recommended values moved
 * to the top. Tapping a row makes it the selection, takes it out of the list and puts the previous
 * selection back near where it was. The Next button then creates the principle through
 * PrinciplesModel, edits the given wrapper, or builds a local wrapper for the callback.
 * LayoutChildren lays the content out at a fixed design width and scales it to fit the page.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using QuoteTest.Components.Popups.Principles.Renderers;
using QuoteTest.Components.Utilities;
using Rg.Plugins.Popup.Services;
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace QuoteTest.Components.Popups.Principles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectCoreValuePopup : RPopup
    {
        /// <summary>
        /// Holds both integers and strings: with recommendations the order is 12, the recommended
        /// values, 7, then the remaining core values. The click handler ignores rows whose binding
        /// context is not a string.
        /// </summary>
        private readonly ObservableCollection<object> dataProvider      = new ObservableCollection<object>();
        private          List<string>                 allCoreValeus;
        private          List<string>                 recommendedCoreValues;

        private PrincipleListWrapper principleList;
        private PrincipleWrapper     principleWrapper;
        private string               principleDescription;
        private string               principleTitle;
        private long                 quoteId;
        private Action<PrincipleWrapper> onCreated;
        
        private string selectedCoreValue;

        public SelectCoreValuePopup(PrincipleListWrapper principleList, PrincipleWrapper principleWrapper, string principleTitle, string principleDescription = null, List<string> recommendedCoreValues = null, long sourceQuoteId = -1, Action<PrincipleWrapper> onCreated = null, string selectedCoreValue = null)
        {
            InitializeComponent();

            allCoreValeus = CoreValueUtils.GetAllCoreValuesSorted();
            this.onCreated = onCreated;
            this.principleList = principleList;
            this.recommendedCoreValues = recommendedCoreValues;
            this.principleWrapper = principleWrapper;

            // An existing principle's core value takes precedence over the selectedCoreValue
            // argument.
            if (principleWrapper != null)
            {
                this.selectedCoreValue = principleWrapper.CoreValue;
            }
            else if (!string.IsNullOrEmpty(selectedCoreValue))
            {
                this.selectedCoreValue = selectedCoreValue;
            }

            this.principleDescription = principleDescription;
            this.principleTitle = principleTitle;
            this.quoteId = sourceQuoteId;

            PrincipleText.Text = principleTitle;
            PrincipleText.FontSize = PrincipleUtil.GetFontSizeBasedOnText(principleTitle);

            UpdateSelectedCoreValue();
            UpdateNextButton();

            InitDataProvider();
        }


        private void InitDataProvider()
        {
            if(!allCoreValeus.IsNullOrEmpty())
            {
                dataProvider.Add(7);
                allCoreValeus.ForEach((c) => { dataProvider.Add(c); });
            }

            if (!recommendedCoreValues.IsNullOrEmpty())
            {
                // Walking backwards and inserting at 0 keeps the recommended order, and removing
                // first avoids a duplicate. Example: recommended [A,B], list [7,A,B,C]: B gives
                // [B,7,A,C], then A gives [A,B,7,C], and the marker makes [12,A,B,7,C].
                for (int i = recommendedCoreValues.Count - 1; i >= 0; --i)
                {
                    string rec = recommendedCoreValues[i];
                    dataProvider.Remove(rec);
                    dataProvider.InsertSafe(0, rec);
                }

                dataProvider.InsertSafe(0, 12);
            }

            if(this.selectedCoreValue != null)
            {
                // The selection appears only in SelectedCoreValueComponent, not as a list row.
                dataProvider.Remove(this.selectedCoreValue);
            }

            CoreValueList.ItemsSource = dataProvider;
        }

        /// <summary>
        /// A swipe closes the popup without saving.
        /// </summary>
        public void OnSwiped(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Passes a null wrapper, so Next takes one of the two create branches.
        /// </summary>
        public static Task ShowForCreate(PrincipleListWrapper principleList, string principleTitle, string principleDescription, List<string> recommendedCoreValues = null, long sourceQuoteId = -1, Action<PrincipleWrapper> onCreated = null, string selectedCoreValue = null)
        {
            return PopupManager.PushModalAsync(new SelectCoreValuePopup(principleList, null, principleTitle, principleDescription, recommendedCoreValues, sourceQuoteId, onCreated, selectedCoreValue));
        }

        /// <summary>
        /// Passes no list, so Next takes the edit branch.
        /// </summary>
        public static Task ShowForEdit(PrincipleWrapper principleWrapper, string principleTitle)
        {
            return PopupManager.PushModalAsync(new SelectCoreValuePopup(null, principleWrapper, principleTitle));
        }

        private async void BtnNext_Clicked(object sender, EventArgs e)
        {
            // Disabled so a second tap cannot start another request while the awaits below run.
            BtnNext.IsEnabled = false;
            // Three cases: a new principle with a list is created through the model, an existing
            // wrapper is edited, and otherwise a wrapper is built locally.
            if (principleWrapper == null && principleList != null)
            {
                CreatePrincipleRequest request = new CreatePrincipleRequest();
                request.title = principleTitle;
                request.coreValue = selectedCoreValue;
                request.description = principleDescription;
                request.quoteId = quoteId;
                if(principleList != null)
                {
                    request.principleListId = principleList.Id;
                }

                LoadingPopupPage loadingPage = new LoadingPopupPage("Creating principle...");
                await PopupManager.PushModalAsync(loadingPage);
                PrincipleWrapper principle = await PrinciplesModel.Instance.CreatePrinciple(principleList, request);
                await PopupManager.RemovePageAsync(loadingPage);

                // An open AddPrinciplePopup is removed without animation before this popup, so
                // both close together.
                AddPrinciplePopup popup = PopupManager.FindOpenedPopup<AddPrinciplePopup>();
                if (popup != null)
                {
                    await PopupManager.RemovePageAsync(popup, false);
                }

                await PopupManager.RemovePageAsync(this);
                onCreated?.Invoke(principle);
            }
            else if (principleWrapper != null)
            {
                // The edit call is not awaited, and the two pops that follow close modal pages,
                // the first without animation.
                PrinciplesModel.Instance.EditPrinciple(principleWrapper, principleTitle, selectedCoreValue);

                await PopupManager.PopModalAsync(false);
                await PopupManager.PopModalAsync();
            }
            else
            {
                PrincipleWrapper principle = new PrincipleWrapper();
                PrincipleMsg msg = new PrincipleMsg();
                msg.title = principleTitle;
                msg.coreValue = selectedCoreValue;
                // The description becomes a single reflection only when it is non-empty.
                if(!string.IsNullOrEmpty(principleDescription))
                {
                    msg.reflections = new List<PrincipleReflectionMsg>();
                    msg.reflections.Add(new PrincipleReflectionMsg
                    {
                        description = principleDescription
                    });
                }

                await PopupManager.PopModalAsync(false);
                await PopupManager.PopModalAsync();

                // The wrapper is built from the message after the popups are closed.
                onCreated?.Invoke(PrincipleWrapper.GetWrapper(msg));
            }
        }

        private void SelectCoreValueRenderer_ClickHandler(object sender, EventArgs e)
        {
            SelectCoreValueRenderer renderer = sender as SelectCoreValueRenderer;
            if (renderer == null)
                return;

            // Skips the integer rows.
            if (!(renderer.BindingContext is string))
                return;

            var oldValue = selectedCoreValue;
            selectedCoreValue = renderer.BindingContext as string;

            UpdateSelectedCoreValue();
            UpdateNextButton();

            // With no previous selection there is nothing to put back.
            dataProvider.Remove(selectedCoreValue);
            if(oldValue == null)
            {
                return;
            }

            if(recommendedCoreValues != null && recommendedCoreValues.Contains(oldValue))
            {
                // Adding 1 skips the leading 12 entry, so a recommended value at index 0 returns
                // to position 1.
                int index = recommendedCoreValues.IndexOf(oldValue);
                dataProvider.InsertSafe(index + 1, oldValue);
            }
            else if(allCoreValeus != null && allCoreValeus.Contains(oldValue))
            {
                int index = allCoreValeus.IndexOf(oldValue);
                // The offset covers the recommended values plus one more entry. Example: no
                // recommendations, all [A,B,C], B selected, list [7,A,C]. Tapping C gives [7,A],
                // and B at index 1 is inserted at 2, giving [7,A,B].
                int offset = (recommendedCoreValues == null) ? 0 : recommendedCoreValues.Count + 1;
                dataProvider.InsertSafe(offset + index + 1, oldValue);
            }
        }

        private void UpdateSelectedCoreValue()
        {
            if(selectedCoreValue != null)
            {
                SelectedCoreValueComponent.IsVisible = true;
                // Fills the component with the label and the chosen value.
                SelectedCoreValueComponent.Select("Selected Core Value", selectedCoreValue);
            }
            else
            {
                SelectedCoreValueComponent.IsVisible = false;
            }
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // On iOS the safe-area insets are taken off first. Children are laid out at
            // ViewUtility.MadeForWidth with the height divided by scale, then MainHolder is scaled
            // back up. For example, with a scale of 2 and a height of 800, layout uses 400 and the
            // content is drawn at twice its size.
            double scale = ViewUtility.CalculateScaleForWidth(width);
            if (Device.RuntimePlatform == Device.iOS)
            {
                Thickness thickness = this.On<iOS>().SafeAreaInsets();
                y += thickness.Top;
                height -= thickness.Bottom + thickness.Top;
            }

            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);

            this.MainHolder.Scale = scale;
        }

        private void UpdateNextButton()
        {
            // Next stays disabled until a core value is selected.
            BtnNext.IsEnabled = (selectedCoreValue != null);
        }
    }
}
