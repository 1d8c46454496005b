/*
 * A tappable option row for popups, plus a stack that holds such rows. Text, glyph and separator
 * visibility pass straight through to named child views, while icon color is a bindable property
 * copied to the icon when it changes. A tap plays a click animation, then raises OnTapped with the
 * original sender.
 */
using System;
using QuoteTest.Components.Utilities;
using QuoteTest.Components.Utilities.Image;
using Xamarin.Forms;

namespace QuoteTest.Components.Popups.Elements {
    public partial class MoreOptionRenderer : ContentView {

        public static readonly BindableProperty IconColorProperty = BindableProperty.Create(
            nameof(IconColor),
            typeof(Color),
            typeof(MoreOptionRenderer),
            null,
            BindingMode.OneWay
        );

        public event EventHandler OnTapped;

        public MoreOptionRenderer() {
            InitializeComponent();
        }

        public string Text {
            get => LabelText.Text;
            set => LabelText.Text = value;
        }

        public string Glyph {
            get => Icon.Glyph;
            set => Icon.Glyph = value;
        }

        public bool SeparatorVisible {
            get => Separator.IsVisible;
            set => Separator.IsVisible = value;
        }
        
        public Color IconColor {
            get => (Color)GetValue(IconColorProperty);
            set => SetValue(IconColorProperty, value);
        }

        /// <summary>
        /// The animation starts before subscribers run.
        /// </summary>
        void Tapped(object sender, EventArgs e) {
            AnimationUtils.ButtonClickAnimation(this);
            
            OnTapped?.Invoke(sender, e);
        }

        protected override void OnPropertyChanged(string propertyName = null) {
            base.OnPropertyChanged(propertyName);

            // Only a change of IconColor is copied, so the icon keeps its own color until the
            // property is set.
            if (propertyName == IconColorProperty.PropertyName) {
                Icon.IconColor = IconColor;
            }
        }
    }

    public class MoreOptionsHolder : StackLayout {
        public MoreOptionsHolder() {
            
        }
        
        /// <summary>
        /// Scans from the end and hides the separator on the last visible option row, skipping
        /// hidden rows and other child types; separators are never turned back on here.
        /// </summary>
        public void UpdateSeparator() {
            var children = Children;
            for (var i = children.Count - 1; i >= 0; i--) {
                var child = children[i];
                if (child.IsVisible) {
                    if (child is MoreOptionRenderer moreOptionRenderer) {
                        moreOptionRenderer.SeparatorVisible = false;
                        return;
                    }
                }
            }
        }
    }
}
