/*
 * Shows one option's text and preview image, copied from its OneOptionData binding context
 * whenever that context changes, and passes taps on to subscribers of OnTapped with this view as
 * the sender.
 */
using FFImageLoading.Forms;
using QuoteTest.Scripts.Messages.AppMechanics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits.Renderers
{
    /// <summary>
    /// Setiap Option harus memiliki Text dan ImageId
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OptionRenderer : ContentView
    {
        public event System.EventHandler OnTapped;

        public OptionRenderer()
        {
            InitializeComponent();
        }

        void TapHandler(object sender, System.EventArgs e)
        {
            // Listeners get this view as sender, so they can tell which option was tapped.
            OnTapped?.Invoke(this, e);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            OneOptionData option = this.BindingContext as OneOptionData;
            // A null or non-OneOptionData context leaves the previous text and image unchanged.
            if (option != null)
            {
                OptionText.Text = option.Text;
                PreviewImage.Source = option.ImageId;
            }
        }
    }
}
