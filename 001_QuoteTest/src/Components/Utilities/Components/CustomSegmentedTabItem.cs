/*
 * Shows a tab's text through its own Label and keeps that Label in step with the tab's bindable
 * properties. The constructor applies them once, and OnPropertyChanged applies all of them again
 * whenever any of the six watched properties changes.
 */
using System.Runtime.CompilerServices;
using Sharpnado.Presentation.Forms.CustomViews.Tabs;
using Xamarin.Forms;

namespace QuoteTest.Components.Utilities.Components
{
    /// <summary>
    /// Text tab of a segmented TabHostView: shows Label centred, in SelectedTabColor while
    /// selected and UnselectedLabelColor otherwise.
    /// </summary>
    public class CustomSegmentedTabItem : TabTextItem
    {
        private readonly Label label = new Label
        {
            HorizontalTextAlignment = TextAlignment.Center,
            VerticalTextAlignment = TextAlignment.Center,
            LineBreakMode = LineBreakMode.TailTruncation
        };

        public CustomSegmentedTabItem()
        {
            Content = label;
            UpdateLabel();
        }

        /// <summary>
        /// The base call runs first so the tab's own handling of the change is done before the
        /// Label is updated.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            switch (propertyName)
            {
                case nameof(Label):
                case nameof(LabelSize):
                case nameof(FontFamily):
                case nameof(IsSelected):
                case nameof(SelectedTabColor):
                case nameof(UnselectedLabelColor):
                    UpdateLabel();
                    break;
            }
        }

        private void UpdateLabel()
        {
            label.Text = Label;
            // A LabelSize of 0 or less leaves the Label's current font size.
            if (LabelSize > 0)
            {
                label.FontSize = LabelSize;
            }

            label.FontFamily = FontFamily;
            // The colour follows IsSelected, so changing either colour while the tab is in that
            // state repaints the text.
            label.TextColor = IsSelected ? SelectedTabColor : UnselectedLabelColor;
        }
    }
}
