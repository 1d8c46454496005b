/*
 * Wraps a XAML Picker so a settings element can set its items and selection, and hears back when
 * the selection changes.
 */
using System;
using System.Collections;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Settings.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPickerControl
    {
        /// <summary>
        /// Must be set before the selection changes, because the change handler calls it without a
        /// null check.
        /// </summary>
        public OneSettingsElement ParentComponent;

        public IList DataProvider
        {
            get => Picker.ItemsSource;
            set => Picker.ItemsSource = value;
        }
        
        public int SelectedIndex
        {
            get => Picker.SelectedIndex;
            set => Picker.SelectedIndex = value;
        }
        
        public SettingsPickerControl()
        {
            InitializeComponent();
        }

        public void OnFocus()
        {
            Picker.Focus();
        }
        
        void Picker_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            // Forwards the event with this control, not the inner Picker, as sender.
            ParentComponent.OnPickedSelectedIndexChanged(this, e);
        }
    }
}
