/*
 * Shows one numbered, titled pillar row whose check icon is revealed by Complete, with or without
 * a pop animation.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PillarRenderer : ContentView
    {
        public PillarRenderer()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Write-only: the value is shown in the label, not stored.
        /// </summary>
        public int Order
        {
            set
            {
                OrderNumber.Text = value.ToString();
            }
        }

        public string Title
        {
            set
            {
                PillarName.Text = value;
            }
        }

        public void Complete(bool animate = true)
        {
            CheckIcon.Opacity = 1;
            if (animate)
            {
                // Grows the icon to double size over 300 ms, then shrinks it back to scale 1 over
                // another 300 ms, ending where the non-animated branch does.
                CheckIcon.ScaleTo(2, 300, Easing.SinOut).ContinueWith(task => CheckIcon.ScaleTo(1, 300, Easing.SinIn));
            }
            else
            {
                CheckIcon.Scale = 1;
            }
        }
    }
}
