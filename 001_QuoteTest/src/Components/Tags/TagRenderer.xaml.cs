/*
 * Displays a tag as a XAML content view. The tag's name comes from a DailyMixInterestData binding
 * context, and its background colour comes from a bindable property that is copied onto
 * BackgroundFrame. The glyph is read from and written to the icon's FontImageSource.
 */
using System.Runtime.CompilerServices;
using QuoteTest.Scripts.Messages.Playlists;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Tags
{
    public partial class TagRenderer : ContentView
    {
        public static readonly BindableProperty TagBackgroundColorProperty =
            BindableProperty.Create(nameof(TagBackgroundColor), typeof (Color), typeof (TagRenderer), null,
                BindingMode.OneWay);

        public TagRenderer()
        {
            InitializeComponent();
        }

        public Color TagBackgroundColor
        {
            get { return (Color)GetValue(TagBackgroundColorProperty); }
            set { SetValue(TagBackgroundColorProperty, value); }
        }

        public string GlyphIconText
        {
            // Both accessors throw InvalidCastException unless GlyphIcon.Source is a
            // FontImageSource.
            get { return ((FontImageSource)GlyphIcon.Source).Glyph; }
            set { ((FontImageSource)GlyphIcon.Source).Glyph = value; }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            DailyMixInterestData dataContext = BindingContext as DailyMixInterestData;

            // Any other context, including null, leaves TagName's existing text unchanged.
            if (dataContext == null)
                return;

            TagName.Text = dataContext.name;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            // This forwards only changes to TagBackgroundColor, including those made by bindings,
            // to BackgroundFrame.
            if (TagBackgroundColorProperty.PropertyName == propertyName)
            {
                BackgroundFrame.BackgroundColor = TagBackgroundColor;
            }
        }
    }
}
