/*
 * Shows one icon glyph taken from a string binding context and raises OnTapped with that string
 * when the icon is tapped.
 */
using QuoteTest.Components.Utilities.Image;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Habits.Creating.Renderers
{
    public partial class SelectIconRenderer : ContentView
    {
        public event EventHandler<string> OnTapped;
        
        public SelectIconRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A context that is not a string leaves the previous glyph showing.
            if (this.BindingContext is string icon)
            {
                HabitIcon.Glyph = icon;
            }
        }

        void OnIconTapped(object sender, EventArgs e)
        {
            // Sends null when the context is not a string.
            OnTapped?.Invoke(this, BindingContext as string);
        }
    }
}
