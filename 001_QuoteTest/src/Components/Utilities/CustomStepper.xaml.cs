/*
 * Custom stepper view: its decrement and increment button handlers shift Value down or up by
 * Increment, then raise ValueChanged with the old and new values.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Utilities
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomStepper : ContentView
    {
        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        /// <summary>
        /// These are plain properties, not bindable ones, so setting them from code raises no
        /// event. No bounds apply: with Value 1 and Increment 0.5, two decrements give 0.
        /// </summary>
        public double Value { get; set; }
        public double Increment { get; set; }

        public CustomStepper()
        {
            InitializeComponent();
        }

        void btnDecrement_Clicked(System.Object sender, System.EventArgs e)
        {
            var oldValue = Value;
            Value -= Increment;
            // The old value is captured first so listeners receive both sides of the change.
            DispatchValueChanged(oldValue, Value);
        }

        void btnIncrement_Clicked(System.Object sender, System.EventArgs e)
        {
            var oldValue = Value;
            Value += Increment;
            DispatchValueChanged(oldValue, Value);
        }

        void DispatchValueChanged(double oldValue, double newValue)
        {
            var args = new ValueChangedEventArgs(oldValue, newValue);
            ValueChanged?.Invoke(this, args);
        }
    }
}
