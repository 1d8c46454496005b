/*
 * Shows one core value as a name label, a score label and a colored bar whose width is a fixed
 * fraction of the MainHolder width. When the binding context becomes a CoreValueData, UpdateView
 * fills the labels and looks up the bar's color resource by the value's name. It then either
 * animates the bar from zero while the score label counts up, or sets the final width at once.
 * Later width changes of MainHolder set the final width again.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using QuoteTest.Scripts.Messages.AppMechanics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Stats.CoreValues
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CoreValueBarRenderer : ContentView
    {
        /// <summary>
        /// Fraction of MainHolder's width that the bar fills when fully drawn.
        /// </summary>
        public const float MaximumProgressWidth = 0.72f;
        
        public float MaximumProgress { get; set; } = MaximumProgressWidth;
        public bool IntegerValues { get; set; } = true;
        public bool Animate { get; set; } = true;

        public CoreValueBarRenderer()
        {
            InitializeComponent();
        }
        
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is CoreValueData coreData)
            {
                UpdateView(coreData);
            }
        }

        private void UpdateView(CoreValueData coreValueData)
        {
            CoreValueLabel.Text = coreValueData.Name;
            ValueLabel.Text = coreValueData.TotalScore.ToString();
            // When no master entry matches the name, the bar keeps whatever background color it
            // already has.
            var masterData = AppMechanics.Instance.coreValueGraphData.GetMasterValueData(coreValueData.Name);
            if (masterData != null)
            {
                Bar.SetDynamicResource(BackgroundColorProperty, masterData.colorKey);
            }
            
            if (Animate)
            {
                AnimateBar(coreValueData);
            }
            else
            {
                SetBarWidth();
            }
        }

        private void SetBarWidth()
        {
            // For example, MaximumProgress 0.72 and a holder width of 500 give a bar 360 wide.
            Bar.WidthRequest = MaximumProgress * MainHolder.Width;
        }

        private void AnimateBar(CoreValueData coreValueData)
        {
            // Stops any earlier run on this view so that rebinding restarts the bar from zero.
            this.CancelAnimations();
            Bar.WidthRequest = 0;
            ValueLabel.Text = "0";
            
            var animation = new Animation(d =>
            {
                Bar.WidthRequest = d * MainHolder.Width;
                if (IntegerValues)
                {
                    // Dividing d by MaximumProgress maps the bar's progress to 0..1 of the score.
                    // With score 10 and MaximumProgress 0.72, d = 0.36 shows 5 and d = 0.1 shows
                    // ceil(1.39) = 2.
                    ValueLabel.Text = ((int)Math.Ceiling(coreValueData.TotalScore * (d/MaximumProgress))).ToString();
                }
                else
                {
                    ValueLabel.Text = Math.Round(coreValueData.TotalScore * (d / MaximumProgress), 2).ToString(CultureInfo.InvariantCulture);
                }
            }, 0, MaximumProgress, Easing.SinOut);
            
            // Each step runs every 30 ms for 1400 ms in total. The finish callback writes the
            // exact score, because the rounded in-between values may not end on it, and it skips
            // this when the animation was interrupted.
            animation.Commit(this, "BarUpdate", 30, 1400, Easing.SinOut, (d, interrupted) =>
            {
                if (!interrupted)
                {
                    ValueLabel.Text = coreValueData.TotalScore.ToString();
                }
            });
        }

        private void MainHolder_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Width matter here, because the bar width is derived from it.
            if(WidthProperty.PropertyName.Equals(e.PropertyName))
            {
                SetBarWidth();
            }
        }
    }
}
