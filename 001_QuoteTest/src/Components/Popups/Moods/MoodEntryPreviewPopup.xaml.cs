/*
 * Shows one mood entry in a modal popup, filling a date label, an options icon and four sub-forms
 * from the wrapper. The constructor renders once, then subscribes to the shared model's
 * mood-updated event, which re-renders. OnClose must run to detach that handler, or the
 * singleton's event keeps the popup referenced.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models.Moods;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Popups.Moods
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MoodEntryPreviewPopup : RPopup
    {
        private readonly MoodEntryWrapper moodEntryWrapper;

        public MoodEntryPreviewPopup(MoodEntryWrapper moodEntryWrapper)
        {
            InitializeComponent();

            this.moodEntryWrapper = moodEntryWrapper;

            UpdateView();

            Subscribe();
        }
        private void Subscribe()
        {
            MoodsModel.Instance.MoodUpdated += OnMoodUpdated;
        }

        private void Unsubscribe()
        {
            MoodsModel.Instance.MoodUpdated -= OnMoodUpdated;
        }

        private void OnMoodUpdated()
        {
            UpdateView();
        }

        public static Task Show(
            MoodEntryWrapper moodEntryWrapper)
        {
            MoodEntryPreviewPopup popup = new MoodEntryPreviewPopup(
                moodEntryWrapper);

            return PopupManager.PushModalAsync(popup, true);
        }

        private void UpdateView()
        {

            // Invariant culture keeps the date format independent of device locale.
            DateLabel.Text = moodEntryWrapper.CreatedTimestamp.ToString(System.Globalization.CultureInfo.InvariantCulture);

            // With neither delete nor edit allowed the icon is hidden, so the options popup cannot
            // be opened.
            MoreOptionsIcon.IsVisible = moodEntryWrapper.CanDelete || moodEntryWrapper.CanEdit;

            RankForm.UpdateView(moodEntryWrapper);
            ActivityForm.UpdateView(moodEntryWrapper);
            FeelingsForm.UpdateView(moodEntryWrapper);
            OpenQuestionForm.UpdateView(moodEntryWrapper);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double scale = ViewUtility.CalculateScaleForWidth(width);

            if (Device.RuntimePlatform == Device.iOS)
            {
                Thickness safeAreaInsets = On<iOS>().SafeAreaInsets();
                // On iOS the origin moves below the top inset and the height loses both insets.
                y += safeAreaInsets.Top;
                height -= safeAreaInsets.Bottom + safeAreaInsets.Top;
            }

            // Children are laid out at the design width and at height divided by scale, so after
            // scaling they fill the real size; with scale 1.5, a height of 900 becomes 600, then
            // scales back to 900.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);

            MainHolder.Scale = scale;
        }

        private async void OnMoreOptionsClicked(object sender, EventArgs e)
        {
            await MoodEntryMoreOptionsPopup.Show(moodEntryWrapper);
        }

        public override void OnClose()
        {
            base.OnClose();

            // The handler is detached here because the model's event would otherwise keep calling
            // UpdateView after close.
            Unsubscribe();
        }
    }
}
