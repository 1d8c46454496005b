/*
 * Tappable icon control that draws a font glyph through an Image whose Source is a
 * FontImageSource. Changes to Glyph and IconColor are pushed into that source by static
 * property-changed callbacks. FontFamily is copied over in the OnPropertyChanged override instead.
 * A tap plays a click animation and then raises OnTapped.
 */
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Utilities.Image
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IconFontImage : ContentView
    {
        public IconFontImage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both this property and IconColor default to TwoWay binding, and each new value is copied
        /// into the FontImageSource by its callback.
        /// </summary>
        public static BindableProperty GlyphProperty = BindableProperty.Create(nameof(Glyph),
            typeof(string),
            typeof(IconFontImage), defaultBindingMode: BindingMode.TwoWay, propertyChanged: GlyphPropertyChanged);

        public static BindableProperty IconColorProperty = BindableProperty.Create(nameof(IconColor),
            typeof(Color),
            typeof(IconFontImage), defaultBindingMode: BindingMode.TwoWay, propertyChanged: ColorPropertyChanged);

        public event EventHandler OnTapped;

        public string Glyph
        {
            get { return (string)GetValue(GlyphProperty); }
            set { SetValue(GlyphProperty, value); }
        }

        public Color IconColor
        {
            get { return (Color)GetValue(IconColorProperty); }
            set { SetValue(IconColorProperty, value); }
        }

        /// <summary>
        /// No propertyChanged callback is registered here, so the OnPropertyChanged override below
        /// copies the value to ImageSource.
        /// </summary>
        public static BindableProperty FontFamilyProperty = BindableProperty.Create(nameof(FontFamily),
            typeof(string),
            typeof(string));
        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        static void GlyphPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            IconFontImage image = (IconFontImage)bindable;
            // This cast assumes the Image's Source is a FontImageSource. Any other source type
            // throws InvalidCastException, and so does the matching cast in ColorPropertyChanged.
            FontImageSource source = (FontImageSource)image.Image.Source;
            source.Glyph = (string)newValue;
        }

        static void ColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            IconFontImage image = (IconFontImage)bindable;
            FontImageSource source = (FontImageSource)image.Image.Source;
            source.Color = (Color)newValue;
        }

        /// <summary>
        /// The click animation is started on this control first, then the tap is forwarded with
        /// this control as sender.
        /// </summary>
        private void Tapped(object sender, EventArgs e)
        {
            AnimationUtils.ButtonClickAnimation(this);

            OnTapped?.Invoke(this, e);
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // The base call runs first so normal property notifications still happen. The name
            // check then picks out FontFamily changes, since that property has no callback of its
            // own.
            base.OnPropertyChanged(propertyName);

            if (FontFamilyProperty.PropertyName.Equals(propertyName))
            {
                ImageSource.FontFamily = FontFamily;
            }
        }
    }
}
