/*
 * Renders one core value choice as a tappable frame whose colors and icon show whether its bound
 * data item is selected. Each binding context change or Refresh call reruns UpdateView. UpdateView
 * copies the name into the label, sizes its font, then applies either the selected or the
 * deselected styling. Taps are passed to OnClicked listeners along with the current bound data;
 * the control never changes selection itself.
 */
using System;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.Image;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Login.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RegistrationCoreValueRenderer : ContentView, IRefreshableRenderer
    {
        public event EventHandler<CoreValueRegistrationData> OnClicked;

        public LayoutOptions CoreValueLabelHorizontalOptions
        {
            get => CoreValueName.HorizontalOptions;
            set => CoreValueName.HorizontalOptions = value;
        }

        /// <summary>
        /// When false, the icon is hidden in the deselected state; the selected state always shows
        /// it.
        /// </summary>
        public bool ShowSignOnUnselected { get; set; } = true;

        public RegistrationCoreValueRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            UpdateView();
        }

        public void OnTapped(object sender, EventArgs e)
        {
            // Sends null when the binding context is not CoreValueRegistrationData, and does
            // nothing when no handler is attached.
            OnClicked?.Invoke(this, BindingContext as CoreValueRegistrationData);
        }

        public void UpdateView()
        {
            // Any other binding context, including null, leaves the view as it was.
            if (BindingContext is CoreValueRegistrationData data)
            {
                CoreValueName.Text = data.CoreValueName;

                if (!string.IsNullOrEmpty(data.CoreValueName))
                {
                    // For example, a 13-character name gets size 14, while a 14-character name
                    // gets 12.
                    CoreValueName.FontSize = data.CoreValueName.Length < 14 ? 14 : 12;
                }

                if (data.IsSelected)
                {
                    UpdateSelected();
                    // Returning here stops the deselected styling from overwriting the selected
                    // look.
                    return;
                }

                UpdateDeselected();
            }
        }

        private void UpdateSelected()
        {
            MainFrame.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryColor");
            Icon.SetDynamicResource(IconFontImage.IconColorProperty, "DefaultBackgroundColor");
            CoreValueName.SetDynamicResource(Label.TextColorProperty, "DefaultBackgroundColor");

            // Each state sets every frame, icon and label property the other state touches, so
            // switching states leaves no styling behind.
            MainFrame.BorderColor = Color.Transparent;

            Icon.Glyph = "\uF5E0";
            Icon.IsVisible = true;
        }

        private void UpdateDeselected()
        {
            MainFrame.BackgroundColor = Color.Transparent;
            Icon.SetDynamicResource(IconFontImage.IconColorProperty, "ReflectPrimaryVariant");
            CoreValueName.SetDynamicResource(Label.TextColorProperty,"ReflectPrimaryVariant");
            
            MainFrame.SetDynamicResource(Frame.BorderColorProperty,"ReflectPrimaryVariant");

            Icon.Glyph = "\uF417";
            Icon.IsVisible = ShowSignOnUnselected;
        }

        public void Refresh()
        {
            UpdateView();
        }
    }

    public class CoreValueRegistrationData
    {
        /// <summary>
        /// These are plain fields with no change notification, so call Refresh after changing them
        /// to redraw.
        /// </summary>
        public bool IsSelected;
        public string CoreValueName;
    }
}
