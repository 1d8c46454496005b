/*
 * Discussion-post card view whose controls come from XAML and whose visibility and text are
 * decided each time the binding context changes. It is made visible only by a FeedPostWrapper
 * whose PostType equals POST_DISCUSSION, and it then copies that wrapper's ReflectionText into the
 * ReflectionText element.
 */
using QuoteTest.Scripts.Messages.Feed;

using Xamarin.CommunityToolkit.Markup;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Feed.Renderers
{
    namespace PostTypes
    {
        #pragma warning disable 1591

        public partial class FeedDiscussionRenderer : ContentView
        {
            /// <summary>
            /// Card for discussion posts; it shows only when the bound wrapper's PostType is POST_DISCUSSION,
            /// otherwise it hides itself.
            /// </summary>
            public FeedDiscussionRenderer()
            {
                InitializeComponent();
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();

                // A null binding context also fails this type test, so clearing the context hides
                // the card.
                if (!(this.BindingContext is FeedPostWrapper wrapper))
                {
                    IsVisible = false;
                    return;
                }

                // A wrapper of another post type hides the card and leaves the previously set text
                // in place.
                if (wrapper.PostType != FeedPostWrapper.POST_DISCUSSION)
                {
                    IsVisible = false;
                    return;
                }

                IsVisible = true;

                this.ReflectionText.Text = wrapper.ReflectionText;
            }
        }

        #pragma warning restore

    }
}
