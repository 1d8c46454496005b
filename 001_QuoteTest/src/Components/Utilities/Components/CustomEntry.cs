using Xamarin.Forms;

namespace QuoteTest.Components.Utilities.Components
{
    /// <summary>
    /// Text entry the screens style themselves (font, colours, background and their own underline),
    /// with a settable cursor colour.
    /// </summary>
    public class CustomEntry : Entry
    {
        public static readonly BindableProperty CursorColorProperty =
            BindableProperty.Create(nameof(CursorColor), typeof(Color), typeof(CustomEntry), Color.Default);

        public Color CursorColor
        {
            get => (Color)GetValue(CursorColorProperty);
            set => SetValue(CursorColorProperty, value);
        }
    }
}
