/*
 * Wraps a XAML switch so a settings row can read or set its state, forwarding each toggle to the
 * assigned OneSettingsElement.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Settings.Renderers {
	[XamlCompilation( XamlCompilationOptions.Compile )]
	public partial class SettingsSwitchControl : ContentView {
		public OneSettingsElement ParentComponent;

		public event System.EventHandler OnToggle;

		public SettingsSwitchControl() {
			InitializeComponent();
		}

		public bool IsToggled {
			get {
				return toggleElement.IsToggled;
			}
			set {
				// Setting a different value raises Toggled, so the parent also hears changes made
				// in code.
				toggleElement.IsToggled = value;
			}
		}

		private void toggleElement_Toggled( object sender, ToggledEventArgs e ) {
			// Forwarding is skipped while no parent is assigned.
			if( ParentComponent is object ) {
				ParentComponent.OnToggleChanged( sender, e );
			}
		}
	}
}
