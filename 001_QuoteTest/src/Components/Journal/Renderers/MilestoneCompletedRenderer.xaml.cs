/*
 * Shows a completed journey milestone by copying a JourneyMilestoneWrapper's name into
 * MilestoneText and its settings' image source into MilestoneImage, each time the binding context
 * changes.
 */
using QuoteTest.Scripts.Models.Journey;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Journal.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MilestoneCompletedRenderer : ContentView
    {
        public MilestoneCompletedRenderer()
        {
            InitializeComponent();
        }
        
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // A null context or one of another type is ignored, so the previously shown text and
            // image stay as they were.
            if (BindingContext is JourneyMilestoneWrapper journeyMilestoneWrapper)
            {
                UpdateView(journeyMilestoneWrapper);
            }
        }

        private void UpdateView(JourneyMilestoneWrapper journeyMilestoneWrapper)
        {
            MilestoneText.Text = journeyMilestoneWrapper.Name;
            MilestoneImage.Source = (ImageSource)journeyMilestoneWrapper.Settings.imageSource;
        }
    }
}
