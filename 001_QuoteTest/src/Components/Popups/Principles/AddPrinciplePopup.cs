/*
 * Shows a popup where the user types a principle's title, in create, edit or tutorial mode. The
 * static entry points build the page on the main thread and push it; the create paths first pass a
 * progression check. The constructor fills the title from a principle or a quote and sets up
 * tutorial restrictions. Each text change refreshes the character counter, placeholder, font size
 * and Next button. Next either creates the principle at once (tutorial with a core value) or
 * fetches recommended core values behind a loading popup and hands the trimmed title to
 * SelectCoreValuePopup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using FFImageLoading.Forms;
using QuoteTest.Components.Popups.Elements;
using QuoteTest.Components.ReflectPrinciplesApp.Popups.Animations;
using QuoteTest.Components.Tutorial;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages;
using QuoteTest.Scripts.Messages.Principles;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Utilities;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace QuoteTest.Components.Popups.Principles {
    public partial class AddPrinciplePopup : RPopup {
        private readonly bool isEditMode;
        /// <summary>
        /// Stays 0 unless a source quote is given; passed on to SelectCoreValuePopup when creating.
        /// </summary>
        private readonly long quoteId;
        private readonly bool isTutorial;

        private PrincipleListWrapper ownerList;
        private PrincipleWrapper principleWrapper;
        /// <summary>
        /// Receives the created principle, either directly in the tutorial path or through
        /// SelectCoreValuePopup in create mode.
        /// </summary>
        private Action<PrincipleWrapper> callback;
        /// <summary>
        /// Height divided by width of the loaded background image; 0 until the image loads, so any
        /// earlier resize sets the height to 0.
        /// </summary>
        private double imageOriginalAspectRatio;

        public AddPrinciplePopup(PrincipleListWrapper principleList = null,
            PrincipleWrapper principleWrapper = null,
            bool isEditMode = false, Quote sourceQuote = null, Action<PrincipleWrapper> onCreated = null, bool isTutorial = false) {
            InitializeComponent();
            ownerList = principleList;
            this.principleWrapper = principleWrapper;
            this.isEditMode = isEditMode;
            callback = onCreated;

            if (principleWrapper != null) {
                PrincipleTitle.Text = principleWrapper.Title;
            }

            // Runs after the principle check, so when both a principle and a quote are given the
            // quote text is the one shown.
            if (sourceQuote != null) {
                quoteId = sourceQuote.id;
                PrincipleTitle.Text = sourceQuote.text;
            }

            this.isTutorial = isTutorial;
            // In the tutorial the title is locked, and tapping the grid explains why with a
            // tooltip. Hiding the back button also stops the hardware back button, through
            // CloseOnBackButtonPressed.
            if (this.isTutorial) {
                PrincipleTitle.IsEnabled = false;
                BtnNext.Text = "Create";
                PopupPageTitle.BackButtonVisible = false;
                TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                tapGestureRecognizer.Tapped += OnPrincipleGridTapped;
                PrincipleGridContainer.GestureRecognizers.Add(tapGestureRecognizer);
            }
            else {
                // Outside the tutorial no tap recognizer is kept, so OnPrincipleGridTapped never
                // fires.
                PrincipleGridContainer.GestureRecognizers.Clear();
            }

            // Sets the counter, placeholder and button state for the starting text, including the
            // case where no text was supplied.
            UpdatePrincipleTextMaxChars();
            UpdatePlaceholderLabel();
            ValidateNextButton();
        }

        public override bool CloseOnBackButtonPressed() {
            // Back closes the popup only when the title bar shows its back button, so tutorial
            // popups ignore it.
            return this.PopupPageTitle.BackButtonVisible;
        }

        public static async Task ShowForCreate(PrincipleListWrapper principleListWrapper, Quote sourceQuote = null,
            PrincipleWrapper sourcePrinciple = null, Action<PrincipleWrapper> onCreated = null) {

            // If the progression check fails, nothing is shown and the task completes quietly.
            if (await ProgressionUtil.CanAddPrinciple()) {
                await Show(principleListWrapper, sourcePrinciple, sourceQuote: sourceQuote, onCreated: onCreated);
            }
        }

        public static Task ShowForEdit(PrincipleWrapper principleWrapper) {
            // Edit mode has no owner list; the Next handler routes it to
            // SelectCoreValuePopup.ShowForEdit instead.
            return Show(null, principleWrapper, true);
        }
        
        public static async Task ShowForTutorial(PrincipleWrapper principleWrapper, Action<PrincipleWrapper> onCreated) {
            // The tutorial always adds to the life principles list.
            await Show(PrinciplesModel.Instance.LifePrinciples, principleWrapper, onCreated: onCreated, isTutorial: true);
        }

        private static Task Show(PrincipleListWrapper principleList, PrincipleWrapper sourcePrinciple = null,
            bool isEditMode = false, Quote sourceQuote = null, Action<PrincipleWrapper> onCreated = null, bool isTutorial = false) {
            // Builds and pushes the page on the main thread, so PushModalAsync runs only after the
            // constructor has finished.
            return Device.InvokeOnMainThreadAsync(() => PopupManager.PushModalAsync(new AddPrinciplePopup(principleList,
                       sourcePrinciple, isEditMode, sourceQuote, onCreated, isTutorial), true));
        }

        public async void OnSwiped(object sender, EventArgs e) {
            await PopupManager.RemovePageAsync(this, true);
        }

        protected override void LayoutChildren(double x, double y, double width, double height) {
            // With a width of 414 and a MadeForWidth of 375, x grows by 19.5 so the fixed-width
            // content is centred. y and height are trimmed by the safe-area insets. The scale then
            // stretches the main holder horizontally and the top and Next holders vertically.
            double scale = ViewUtility.CalculateScaleForWidth(width);
            if (Device.RuntimePlatform == Device.iOS) {
                Thickness safeArea = this.On<iOS>().SafeAreaInsets();
                double remainingWidth = width - ViewUtility.MadeForWidth;
                x += remainingWidth * 0.5;
                y += safeArea.Top;
                height -= safeArea.Bottom + safeArea.Top;
            }

            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            MainHolder.ScaleX = scale;
            TopHolder.ScaleY = scale;
            NextButtonHolder.ScaleY = scale;
        }

        // TextChanged on Create
        private void PrincipleTitle_TextChanged(object sender, TextChangedEventArgs e) {
            UpdatePrincipleTextMaxChars();
            UpdatePlaceholderLabel();
            // Font size follows the text, so long titles can shrink to fit.
            PrincipleTitle.FontSize = PrincipleUtil.GetFontSizeBasedOnText(PrincipleTitle.Text);
            ValidateNextButton();
        }

        private void UpdatePrincipleTextMaxChars() {
            //change ui of Principle Text Max Chars
            TitleMaxCharactersLabel.Text =
                "Max Characters " + (PrincipleTitle.Text?.Length ?? 0) + " / " + PrincipleTitle.MaxLength;
        }

        private void UpdatePlaceholderLabel() {
            //set placeholder label visibility
            PlaceholderLabel.IsVisible = string.IsNullOrEmpty(PrincipleTitle.Text);
        }

        private void ValidateNextButton() {
            //validate button state
            BtnNext.IsEnabled = !string.IsNullOrWhiteSpace(PrincipleTitle.Text) && !string.IsNullOrEmpty(PrincipleTitle.Text.Trim());
        }

        public async void OnNextButtonClicked(object sender, EventArgs eventArgs) {
            // Blocks repeat taps while the awaits below run. The tutorial branch never re-enables
            // it because the popup closes.
            NextButtonHolder.IsEnabled = false;
            // A tutorial principle that already carries a core value is created directly as a mood
            // principle, skipping core-value selection. It uses the wrapper's own title, not the
            // locked entry text.
            if (isTutorial && principleWrapper != null && !string.IsNullOrEmpty(principleWrapper.CoreValue)) {
                CreatePrincipleRequest newRequest = new CreatePrincipleRequest() {
                    title = principleWrapper.Title,
                    coreValue = principleWrapper.CoreValue,
                    moodPrinciple = true,
                    principleListId = ownerList.Id
                };

                PrincipleWrapper newPrinciple = await PrinciplesModel.Instance.CreatePrinciple(ownerList, newRequest);
                callback?.Invoke(newPrinciple);
                Close(true);
            }
            else {
                // Recommendations are fetched from the untrimmed title, and the loading popup is
                // removed before the next popup opens.
                LoadingPopupPage loadingPage = new LoadingPopupPage("Processing principle...");
                await LoadingPopupPage.Show(loadingPage);
                List<string> recCoreValues = await PrinciplesModel.Instance.GetRecommendedCoreValues(PrincipleTitle.Text);
                await PopupManager.RemovePageAsync(loadingPage, true);

                if (isEditMode) {
                    // Edit mode ignores the fetched recommendations.
                    await SelectCoreValuePopup.ShowForEdit(principleWrapper, PrincipleTitle.Text.Trim());
                } else {
                    // Passes the source principle's core value, if any, so it can be preselected
                    // alongside the recommendations.
                    await SelectCoreValuePopup.ShowForCreate(ownerList, PrincipleTitle.Text.Trim(),
                        null, recCoreValues, quoteId, callback, principleWrapper?.CoreValue);
                }
                // Runs once the selection popup's show task completes, so Next works again if the
                // user comes back.
                NextButtonHolder.IsEnabled = true;
            }
        }
        
        private void OnSelectedRecommendedPrinciple(PrincipleWrapper selectedPrinciple) {
            // A null selection clears the stored principle but leaves the entry text unchanged.
            principleWrapper = selectedPrinciple;
            if (principleWrapper != null) {
                PrincipleTitle.Text = principleWrapper.Title;
            }
        }

        /// <summary>
        /// The three overloads share one flow: progression check, list choice, then ShowForCreate
        /// for the chosen list. ShowForCreate repeats the progression check after the list is
        /// picked.
        /// </summary>
        public static async Task AddPrincipleWithChoosingList(bool closeOnBackgroundClick,
            ObservableCollection<PrincipleListWrapper> allMyPrincipleList, Action<PrincipleWrapper> onCreated = null) {

            if (await ProgressionUtil.CanAddPrinciple()) {
                //choose a list first
                await ChoosePrincipleListPopup.Show(closeOnBackgroundClick, allMyPrincipleList, async list => {
                    await ShowForCreate(list, null, null, onCreated);
                });
            }
        }
        
        public static async Task AddPrincipleWithChoosingList(bool closeOnBackgroundClick,
            ObservableCollection<PrincipleListWrapper> allMyPrincipleList, PrincipleWrapper principleWrapper, Action<PrincipleWrapper> onCreated = null) {

            if (await ProgressionUtil.CanAddPrinciple()) {
                //choose a list first
                await ChoosePrincipleListPopup.Show(closeOnBackgroundClick, allMyPrincipleList, async list => {
                    // The chosen principle is passed as the source principle; its core value is
                    // forwarded to selection, but its title is not copied into the entry.
                    await ShowForCreate(list, null, principleWrapper, onCreated);
                });
            }
        }
        
        public static async Task AddPrincipleWithChoosingList(bool closeOnBackgroundClick,
            ObservableCollection<PrincipleListWrapper> allMyPrincipleList, Quote quote, Action<PrincipleWrapper> onCreated = null) {

            if (await ProgressionUtil.CanAddPrinciple()) {
                //choose a list first
                await ChoosePrincipleListPopup.Show(closeOnBackgroundClick, allMyPrincipleList, async list => {
                    // The quote fills the title and supplies the quote id.
                    await ShowForCreate(list, quote, null, onCreated);
                });
            }
        }

        private void CachedImage_Success(object sender, FFImageLoading.Forms.CachedImageEvents.SuccessEventArgs e) {
            if (e.ImageInformation != null) {
                // For example, a 1200 by 600 image gives 0.5, so a frame 360 wide requests a
                // height of 180.
                imageOriginalAspectRatio = e.ImageInformation.OriginalHeight * 1.0 / e.ImageInformation.OriginalWidth;
                // The resize touches view properties, so it is dispatched to the main thread; the
                // returned task is not awaited.
                Device.InvokeOnMainThreadAsync(ResizeBackgroundImage);
            }
        }

        public void ResizeBackgroundImage() {
            BackgroundImage.HeightRequest = imageOriginalAspectRatio * FrameHolder.Width;
        }

        private void FrameHolder_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            // Keeps the image height in step with the frame when the frame's width changes.
            if (Xamarin.Forms.VisualElement.WidthProperty.PropertyName.Equals(e.PropertyName)) {
                ResizeBackgroundImage();
            }
        }

        private void OnPrincipleGridTapped(object sender, EventArgs e) {
            if (isTutorial) {
                // Avoids stacking a second tooltip while one is open.
                if (PopupManager.FindOpenedPopup<TooltipPopup>() != null) {
                    return;
                }

                var principleTitleFrame = ViewUtility.GetScreenFrame(PrincipleTitle);
                // Height is fixed at 60, so the tooltip sits below the top of the title field
                // whatever the field's real height is.
                principleTitleFrame = new Rectangle(principleTitleFrame.X, principleTitleFrame.Y, principleTitleFrame.Width, 60);
                TooltipPopup.ShowTooltip(new TooltipData(principleTitleFrame, TooltipPosition.Bottom, "You will be able to change this later, let's finish the intro!"), true, true);
            }
        }

        public override void OnClose() {
            base.OnClose();
            // Detaches the tap handler added in tutorial mode; outside the tutorial the
            // recognizers were cleared, so the loop does nothing.
            foreach (var child in PrincipleGridContainer.GestureRecognizers) {
                if (child is TapGestureRecognizer t) {
                    t.Tapped -= OnPrincipleGridTapped;
                }
            }
        }
    }
}
