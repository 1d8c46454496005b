/*
 * Shows a quote post's reflection text and hides itself for any other binding context or post
 * type.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Messages.Feed;

namespace QuoteTest.Components.Feed.Renderers.PostTypes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedPostQuoteBody : ContentView
    {
        public FeedPostQuoteBody()
        {
            InitializeComponent();
        }
        
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (!(BindingContext is FeedPostWrapper feedPostWrapper))
            {
                IsVisible = false;
                return;
            }

            // A FeedPostWrapper of another post type is hidden too, so only one of the post-type
            // bodies is visible at a time.
            if (feedPostWrapper.PostType != (int) Scripts.Enums.PostTypes.Quote)
            {
                IsVisible = false;
                return;
            }

            IsVisible = true;
            ReflectionText.Text = feedPostWrapper.ReflectionText;
        }
    }
}
