/*
 * Wraps a time picker, exposing its Time and passing its property-change events to an optional
 * parent settings element.
 */
using System;

using Xamarin.Forms;

namespace QuoteTest.Components.Popups.SettingsPopup
{
    public partial class SettingsTimePickerControl : ContentView
    {
        /// <summary>
        /// While null, property changes are dropped without error.
        /// </summary>
        public OneSettingsElement ParentComponent;

        public SettingsTimePickerControl()
        {
            InitializeComponent();
        }

        public TimeSpan Time
        {
            get
            {
                return TimePickerElement.Time;
            }

            set
            {
                TimePickerElement.Time = value;
            }
        }

        /// <summary>
        /// Passes the original sender and args through unchanged, so the parent can check which
        /// property changed.
        /// </summary>
        void TimePickerElement_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(ParentComponent != null)
            {
                ParentComponent.OnTimeChangedHandler(sender, e);
            }
        }

        /// <summary>
        /// Gives the inner picker input focus.
        /// </summary>
        public void OnFocus()
        {
            TimePickerElement.Focus();
        }
    }
}
