/*
 * Shows a feed post's reflection text, and hides itself unless the binding context is a
 * FeedPostWrapper whose PostType is POST_PRINCIPLE_REFLECTION.
 */
using QuoteTest.Scripts.Messages.Feed;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Feed.Renderers.PostTypes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedPostPrincipleBody
    {
        public FeedPostPrincipleBody()
        {
            InitializeComponent();
        }
        
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (!(BindingContext is FeedPostWrapper postWrapper))
            {
                IsVisible = false;
                return;
            }

            if (postWrapper.PostType != FeedPostWrapper.POST_PRINCIPLE_REFLECTION)
            {
                IsVisible = false;
                return;
            }

            // Visibility is set back to true because an earlier context may have hidden this view.
            IsVisible = true;
            ReflectionText.Text = postWrapper.ReflectionText;
        }
    }
}
