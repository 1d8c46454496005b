/*
 * Wraps a XAML time picker, exposing its time as Time and passing the picker's property-change
 * notifications to ParentComponent when one is set. Nothing is forwarded while ParentComponent is
 * null.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;

namespace QuoteTest.Components.Popups.Settings.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsTimePickerControl : ContentView
    {
        public OneSettingsElement ParentComponent;

        public SettingsTimePickerControl()
        {
            // Creates TimePickerElement from the XAML, which Time and OnFocus then use.
            InitializeComponent();
        }

        public TimeSpan Time
        {
            get { return TimePickerElement.Time; }
            set
            {
                TimePickerElement.Time = value;
            }
        }

        private void TimePickerElement_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // No check on e.PropertyName, so every notification passed here is forwarded, not only
            // time changes.
            if(ParentComponent != null)
            {
                ParentComponent.OnTimeChangedHandler(sender , e);
            }
        }

        public void OnFocus()
        {
            TimePickerElement.Focus();
        }
    }


}
