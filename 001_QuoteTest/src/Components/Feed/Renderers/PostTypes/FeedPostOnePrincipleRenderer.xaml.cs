/*
 * Shows one principle inside a feed post. When the binding context becomes a PrincipleWrapper, it
 * fills in the title and hides the add button if the principle is already the user's own. Tapping
 * add opens the list-choosing popup with the user's principle lists. A bindable colour property is
 * copied onto the frame each time it changes.
 */
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Scripts.Models.Principles;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Feed.Renderers.PostTypes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedPostOnePrincipleRenderer
    {
        public FeedPostOnePrincipleRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other binding context, including null, leaves the text and the button as they
            // were.
            if (!(BindingContext is PrincipleWrapper principle))
            {
                return;
            }

            PrincipleText.Text = principle.Title;
            BtnAdd.IsVisible = !principle.IsMyPrinciple;
        }

        private async void BtnAdd_OnTapped(object sender, System.EventArgs e)
        {
            // The button stays disabled until the awaited popup call returns, so repeated taps
            // cannot start a second add while one is open.
            BtnAdd.IsEnabled = false;
            await AddPrinciplePopup.AddPrincipleWithChoosingList(
                true,
                PrinciplesModel.Instance.AllMyPrincipleList,
                BindingContext as PrincipleWrapper,
                null);
            BtnAdd.IsEnabled = true;
        }
        
        public static readonly BindableProperty FrameBackgroundColorProperty =
            BindableProperty.Create(
                nameof(FrameBackgroundColor),
                typeof(Color),
                typeof(FeedPostOnePrincipleRenderer),
                null,
                BindingMode.OneWay,
                null);


        public Color FrameBackgroundColor
        {
            get { return (Color) GetValue(FrameBackgroundColorProperty); }
            set { SetValue(FrameBackgroundColorProperty, value); }
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // Only changes to FrameBackgroundColor reach PrincipleFrame; every other property
            // change goes to the base handler alone.
            if (FrameBackgroundColorProperty.PropertyName == propertyName)
            {
                PrincipleFrame.BackgroundColor = FrameBackgroundColor;
            }
        }
    }
}
