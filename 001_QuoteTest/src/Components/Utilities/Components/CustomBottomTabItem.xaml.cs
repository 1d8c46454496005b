/*
 * A bottom-tab item for Sharpnado tabs that shows a tinted icon, an optional text label and a
 * notification badge, and keeps those child views in step with its bindable properties. Every
 * property change goes through OnPropertyChanged, which passes each property name to a small
 * Update method. That method copies the value onto the XAML-declared Icon, IconText,
 * TextRowDefinition or BadgeView. The constructor builds the visual tree first and only then turns
 * this dispatch on, applying the starting size, tint and text layout itself. Selecting the tab
 * also marks its badge as seen and raises OnSelected.
 */
using System;
using System.Runtime.CompilerServices;
using QuoteTest.Scripts.Utilities.NotificationBadges;
using Sharpnado.Presentation.Forms.CustomViews.Tabs;
using Sharpnado.Presentation.Forms.Effects;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Utilities.Components
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomBottomTabItem : TabTextItem
    {
        /// <summary>
        /// Stays false until InitializeComponent has created the named child views, so property
        /// changes raised before then are ignored rather than touching views that are still null.
        /// </summary>
        private readonly bool _isInitialized;

        public CustomBottomTabItem()
        {
            InitializeComponent();

            // Set before the LabelSize assignment below, so that assignment passes through
            // OnPropertyChanged and reaches UpdateFontSize.
            _isInitialized = true;

            LabelSize = 12;

            // IsTextVisible starts at its default of true without raising a change, so the layout
            // for that value is applied here directly.
            UpdateTextVisibility();

            InitView();
        }

        /// <summary>
        /// Raised only when IsSelected becomes true, not when the tab is deselected.
        /// </summary>
        public event EventHandler OnSelected;

        #region Properties

        /// <summary>
        /// Forwards straight to the badge view and has no bindable property behind it, so setting
        /// it raises no change notification on this item.
        /// </summary>
        public NotificationBadgeType BadgeType
        {
            get => BadgeView.BadgeType;
            set => BadgeView.BadgeType = value;
        }

        [TypeConverter(typeof(ImageSourceConverter))]
        public ImageSource IconImageSource
        {
            get => (ImageSource) GetValue(IconImageSourceProperty);
            set => SetValue(IconImageSourceProperty, value);
        }

        public double IconSize
        {
            get => (double) GetValue(IconSizeProperty);
            set => SetValue(IconSizeProperty, value);
        }

        public Color UnselectedIconColor
        {
            get => (Color) GetValue(UnselectedIconColorProperty);
            set => SetValue(UnselectedIconColorProperty, value);
        }

        public bool IsTextVisible
        {
            get => (bool) GetValue(IsTextVisibleProperty);
            set => SetValue(IsTextVisibleProperty, value);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// SetValue on any bindable property, including inherited ones such as IsSelected,
        /// LabelSize or Label, arrives here with that property's name, and each case pushes the new
        /// value onto the matching child view. For example, setting IconSize to 24 makes
        /// UpdateIconSize set both the icon's width and height requests to 24.
        /// </summary>
        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (!_isInitialized)
            {
                return;
            }

            switch (propertyName)
            {
                case nameof(IsTextVisible):
                    UpdateTextVisibility();
                    break;
                // Icon tint and text color both depend on selection, so both are recomputed here.
                // The badge is cleared and OnSelected raised between those two updates.
                case nameof(IsSelected):
                    UpdateIconTintColor();
                    OnSelectedPropertyChanged();
                    UpdateTextColor();

                    break;
                case nameof(IconSize):
                    UpdateIconSize();
                    break;
                // SelectedTabColor is shared by icon and text, so a change to it refreshes both.
                case nameof(UnselectedIconColor):
                case nameof(SelectedTabColor):
                    UpdateIconTintColor();
                    UpdateTextColor();
                    break;
                case nameof(IconImageSource):
                    UpdateIconSource();
                    break;
                case nameof(LabelSize):
                    UpdateFontSize();
                    break;
                case nameof(FontFamily):
                    UpdateFontFamily();
                    break;
                case nameof(Label):
                    UpdateText();
                    break;
            }
        }

        /// <summary>
        /// Applies the icon size (default 30) and tint, which would otherwise be set only when one
        /// of those properties changes.
        /// </summary>
        private void InitView()
        {
            UpdateIconSize();
            UpdateIconTintColor();
        }

        private void UpdateIconTintColor()
        {
            // Selected tabs use SelectedTabColor; otherwise UnselectedIconColor is used, which has
            // no explicit default.
            ImageEffect.SetTintColor(Icon, IsSelected ? SelectedTabColor : UnselectedIconColor);
        }

        private void UpdateIconSize()
        {
            Icon.WidthRequest = IconSize;
            Icon.HeightRequest = IconSize;
        }

        private void UpdateIconSource()
        {
            Icon.Source = IconImageSource;
        }

        private void UpdateFontFamily()
        {
            IconText.FontFamily = FontFamily;
        }

        private void UpdateFontSize()
        {
            IconText.FontSize = LabelSize;
        }

        private void UpdateText()
        {
            IconText.Text = Label;
        }

        private void UpdateTextColor()
        {
            // When unselected, the text uses the inherited UnselectedLabelColor, separate from the
            // icon's UnselectedIconColor.
            IconText.TextColor = IsSelected ? SelectedTabColor : UnselectedLabelColor;
        }

        private void UpdateTextVisibility()
        {
            // With text visible, the text row takes a 5-star share and the icon is aligned to the
            // end of its cell. With text hidden, the row collapses to zero height and the icon is
            // centered.
            if (IsTextVisible)
            {
                TextRowDefinition.Height = new GridLength(5, GridUnitType.Star);
                Icon.VerticalOptions = LayoutOptions.End;
            }
            else
            {
                TextRowDefinition.Height = new GridLength(0);
                Icon.VerticalOptions = LayoutOptions.Center;
            }
        }

        private void OnSelectedPropertyChanged()
        {
            if (IsSelected)
            {
                // Marks the badge as seen before notifying listeners.
                BadgeView.OnSeen();
                OnSelected?.Invoke(this, EventArgs.Empty);
            }
        }

        #endregion

        #region Bindable Properties

        public static readonly BindableProperty IconImageSourceProperty =
            BindableProperty.Create(nameof(IconImageSource),
                typeof(ImageSource),
                typeof(CustomBottomTabItem),
                defaultValueCreator: null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: null);

        public static readonly BindableProperty IconSizeProperty =
            BindableProperty.Create(nameof(IconSize),
                typeof(double),
                typeof(CustomBottomTabItem),
                30d,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: null);

        public static readonly BindableProperty UnselectedIconColorProperty =
            BindableProperty.Create(nameof(UnselectedIconColor),
                typeof(Color),
                typeof(CustomBottomTabItem),
                defaultValueCreator: null,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: null);

        /// <summary>
        /// Defaults to true, which matches the layout the constructor applies.
        /// </summary>
        public static readonly BindableProperty IsTextVisibleProperty =
            BindableProperty.Create(nameof(IsTextVisible),
                typeof(bool),
                typeof(CustomBottomTabItem),
                true,
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: null);
        #endregion
    }
}
