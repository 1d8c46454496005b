/*
 * Wraps a switch and forwards its Toggled event, with the original sender and args, to the
 * OneSettingsElement in ParentComponent when one is set.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.SettingsPopup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsSwitchControl : ContentView
    {
        public event EventHandler OnToggle;
        public OneSettingsElement ParentComponent;
        /// <summary>
        /// Setting a new state makes the switch raise Toggled, which reaches the parent just like a
        /// tap.
        /// </summary>
        public bool IsToggled { get => toggleElement.IsToggled; set => toggleElement.IsToggled = value; }

        public SettingsSwitchControl()
        {
            InitializeComponent();
        }

        private void toggleElement_Toggled(object sender, ToggledEventArgs e)
        {
            if(ParentComponent != null)
            {
                ParentComponent.OnToggleChanged(sender, e);
            }
        }
    }
}
