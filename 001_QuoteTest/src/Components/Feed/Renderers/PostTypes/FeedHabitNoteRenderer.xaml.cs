/*
 * Habit-note card view, compiled from XAML at build time, that re-decides visibility on each
 * binding context change. Only a FeedPostWrapper with PostType POST_HABIT_NOTE shows it, and its
 * ReflectionText is then copied into the ReflectionText element.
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

        [XamlCompilation(XamlCompilationOptions.Compile)]
        public partial class FeedHabitNoteRenderer : ContentView
        {
            /// <summary>
            /// Card for habit notes; it shows only when the bound wrapper's PostType is POST_HABIT_NOTE,
            /// otherwise it hides itself.
            /// </summary>
            public FeedHabitNoteRenderer()
            {
                InitializeComponent();
            }

            protected override void OnBindingContextChanged()
            {
                base.OnBindingContextChanged();

                // Null or non-wrapper contexts hide the card before any wrapper field is read.
                if (!(this.BindingContext is FeedPostWrapper wrapper))
                {
                    IsVisible = false;
                    return;
                }

                // Other post types hide the card without clearing the earlier text.
                if (wrapper.PostType != FeedPostWrapper.POST_HABIT_NOTE)
                {
                    IsVisible = false;
                    return;
                }

                IsVisible = true;

                // Runs only after the two checks, so the label is filled just for a matching habit
                // note.
                this.ReflectionText.Text = wrapper.ReflectionText;
            }
        }

        #pragma warning restore

    }
}
