/*
 * Shows one journey choice: when the binding context becomes a JourneyChoiceData its title and
 * image fill the view, and a tap animates the view and raises OnTapped with that data.
 */
using System;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.AppMechanics;
using Xamarin.Forms;

namespace QuoteTest.Components.Ftue.Habits.Renderers
{
    public partial class SelectJourneyRenderer : ContentView
    {
        public SelectJourneyRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other context, including null, leaves the previous title and image in place.
            if (BindingContext is JourneyChoiceData choiceData)
            {
                UpdateView(choiceData);
            }
        }
        
        private void UpdateView(JourneyChoiceData choiceData)
        {
            ExampleNameLabel.Text = choiceData.Title;
            PreviewImage.Source = (string) choiceData.ImageId;
        }

        public event EventHandler<JourneyChoiceData> OnTapped;

        private void Tapped(object sender, EventArgs e)
        {
            AnimationUtils.ButtonClickAnimation(this);
            // The argument is null when the context is not a JourneyChoiceData.
            OnTapped?.Invoke(this, BindingContext as JourneyChoiceData);
        }
    }
}
