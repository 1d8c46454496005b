/*
 * Wraps a stepper and a label that shows its value with an "x" suffix. Stepper changes are passed
 * up to the OneSettingsElement held in ParentControl; until that is set, only the label updates.
 */
using QuoteTest.Components.Popups;
using QuoteTest.Components.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.SettingsPopup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsStepperControl : ContentView
    {
        //Parent
        public OneSettingsElement ParentControl;
        public double Increment
        {
            get => StepperElement.Increment;
            set
            {
                StepperElement.Increment = value;
            }
        }
        /// <summary>
        /// Assigning a different value makes the stepper raise ValueChanged, so the handler below
        /// also runs and the parent is told, not just the label.
        /// </summary>
        public double Value
        {
            get => StepperElement.Value;
            set
            {
                StepperElement.Value = value;
                // The label text is set here and when the stepper changes, using the current culture, so 1.5 shows as
                // "1.5x" or "1,5x".
                StepperTextElement.Text = value.ToString() + "x";
            }

        }

        public SettingsStepperControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The label is updated first, then the original sender and args are forwarded; with no
        /// parent attached, the change stops here.
        /// </summary>
        private void StepperElement_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            StepperTextElement.Text = e.NewValue.ToString() + "x";
            if (ParentControl != null)
            {
                ParentControl.OnStepperControlValueChanged(sender, e);
            }
        }
    }
}
