/*
 * Shows one row of a core-value picker, either a section header or a single core value, chosen by
 * the type of its binding context. An int shows the header row and a string shows the value row.
 * Taps are re-raised through ClickHandler with this view as sender.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuoteTest.Components.Utilities.Components;

namespace QuoteTest.Components.Popups.Principles.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectCoreValueRenderer : ContentView
    {

        public event EventHandler ClickHandler;

        public const int RecommendedHeader = 12;
        public const int OtherCoreValeusHeaer = 7;

        public bool IconVisible
        {
            get => IconFrame.IconImage.IsVisible;
            set => IconFrame.IconImage.IsVisible = value;
        }

        public SelectCoreValueRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // A null or any other type leaves both rows as they were.
            if(BindingContext is int)
            {
                UpdateHeader((int)BindingContext);
            }
            else if(BindingContext is string)
            {
                UpdateCoreValue(BindingContext as string);
            }
        }

        private void UpdateHeader(int headerType)
        {
            CoreValueHeader.IsVisible = false;
            HeaderHolder.IsVisible    = true;

            // Only 12 gives the recommended title; 7 or any other int falls to "Other Core
            // Values".
            HeaderText.Text = headerType == RecommendedHeader
                                ? "Recommended Core Values"
                                : "Other Core Values";
        }

        private void UpdateCoreValue(string coreValue)
        {
            CoreValueHeader.IsVisible = true;
            HeaderHolder.IsVisible    = false;

            CoreValueText.Text = coreValue;
        }

        private void OnTapped(object sender, EventArgs e)
        {
            ClickHandler?.Invoke(this, e);
        }

        /// <summary>
        /// Unlike the binding path, this shows both rows at once with text from the caller.
        /// </summary>
        public void Select(string headerText, string coreValue)
        {
            HeaderHolder.IsVisible = true;
            HeaderText.Text        = headerText;

            CoreValueHeader.IsVisible = true;
            CoreValueText.Text        = coreValue;
        }
        
    }

}
