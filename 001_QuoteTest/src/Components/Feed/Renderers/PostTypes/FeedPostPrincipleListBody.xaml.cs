/*
 * Renders a principle-list post as rows in the PrincipleHolder grid, keeping child renderers
 * between binding context changes instead of rebuilding them. Each time the context becomes a
 * principle-list FeedPostWrapper, up to MaxPrinciplesPreview principles are bound to existing or
 * new renderers, leftover renderers are hidden, and ViewMoreLabel shows when the list is cut
 * short. OnePrincipleBackground reaches new renderers when they are created and existing ones
 * whenever the property changes.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using QuoteTest.Scripts.Messages.Feed;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Feed.Renderers.PostTypes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FeedPostPrincipleListBody : ContentView
    {
        public FeedPostPrincipleListBody()
        {
            InitializeComponent();
        }

        public static readonly BindableProperty OnePrincipleBackgroundProperty = BindableProperty.Create(
            nameof(OnePrincipleBackground), typeof(Color), typeof(FeedPostPrincipleListBody));

        public Color OnePrincipleBackground
        {
            get { return (Color)GetValue(OnePrincipleBackgroundProperty); }
            set { SetValue(OnePrincipleBackgroundProperty, value); }
        }

        public int MaxPrinciplesPreview { get; set; } = 3;


        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other context or post type hides the whole view and leaves its children as they
            // were.
            if (!(BindingContext is FeedPostWrapper feedPostWrapper) || feedPostWrapper.PostType != (int)Scripts.Enums.PostTypes.PrincipleList)
            {
                IsVisible = false;
                return;
            }

            IsVisible = true;
            ShowPrinciples(feedPostWrapper);
        }

        private void ShowPrinciples(FeedPostWrapper feedPostWrapper)
        {
            // Zero or a negative value means no limit; with the default 3 and five principles,
            // only indexes 0 to 2 are bound.
            var maxPrinciples = MaxPrinciplesPreview > 0 ? MaxPrinciplesPreview : int.MaxValue;
            
            for (var i = 0;
                i < feedPostWrapper.PrincipleList.Principles.Count &&
                i < maxPrinciples;
                i++)
            {
                var principle = feedPostWrapper.PrincipleList.Principles[i];
                // Reusing an existing child means rebinding to a shorter or equal list adds no
                // grid rows.
                if (i < PrincipleHolder.Children.Count)
                {
                    var principleRenderer = PrincipleHolder.Children[i];
                    principleRenderer.BindingContext = principle;
                    principleRenderer.IsVisible = true;
                }
                else
                {
                    var principleRenderer = new FeedPostOnePrincipleRenderer();
                    // Here i equals the child count, so adding one Auto row per new renderer keeps
                    // row i matched to child i.
                    PrincipleHolder.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                    principleRenderer.FrameBackgroundColor = OnePrincipleBackground;
                    principleRenderer.BindingContext = principle;
                    Grid.SetRow(principleRenderer, i);
                    PrincipleHolder.Children.Add(principleRenderer);
                }
            }

            // Children left from an earlier, longer list are hidden rather than removed; with five
            // children and two principles, children 2 to 4 are hidden.
            for (var i = Math.Min(feedPostWrapper.PrincipleList.Principles.Count, maxPrinciples);
                i < PrincipleHolder.Children.Count; i++)
            {
                PrincipleHolder.Children[i].IsVisible = false;
            }

            // Exactly maxPrinciples principles shows no label, since nothing is cut off.
            if (feedPostWrapper.PrincipleList.Principles.Count > maxPrinciples)
            {
                ViewMoreLabel.IsVisible = true;
            }
            else
            {
                ViewMoreLabel.IsVisible = false;
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only the background property is handled; renderers created later copy the current
            // value when they are built.
            if (OnePrincipleBackgroundProperty.PropertyName == propertyName)
            {
                for (var i = 0; i < PrincipleHolder.Children.Count; i++)
                {
                    if (PrincipleHolder.Children[i] is FeedPostOnePrincipleRenderer principleRenderer)
                        principleRenderer.FrameBackgroundColor = OnePrincipleBackground;
                }
            }
        }
    }
}
