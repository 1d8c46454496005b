/*
 * Pairs a XAML stepper with a text label so a settings row can read and set its step and value,
 * and passes each stepper change to the assigned OneSettingsElement.
 */
using QuoteTest.Components.Utilities;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Settings.Renderers {
	[XamlCompilation( XamlCompilationOptions.Compile )]
	public partial class SettingsStepperControl : ContentView {
		public OneSettingsElement ParentControl;

		public SettingsStepperControl() {
			InitializeComponent();
		}

		public double Increment {
			get {
				return StepperElement.Increment;
			}
			set {
				StepperElement.Increment = value;
			}
		}

		public double Value {
			get {
				return StepperElement.Value;
			}
			set {
				StepperElement.Value = value;
				// The label is refreshed only in this setter, not on user stepping; a value of 1.5
				// shows as "1.5x".
				StepperTextElement.Text = value + "x";
			}
		}

		private void StepperElement_ValueChanged( object sender, ValueChangedEventArgs e ) {
			// Changes are dropped until a parent is assigned.
			if( ParentControl is object ) {
				ParentControl.OnStepperControlValueChanged( sender, e );
			}
		}
	}
}
