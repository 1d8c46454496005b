// Stand-in of Sharpnado.Presentation.Forms.CustomViews.Tabs: a tab bar whose tapped tab becomes SelectedIndex (counting selectable tabs only), its tab items, and the ViewSwitcher that shows the selected view.
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;
using Sharpnado.Presentation.Forms.CustomViews;
using Xamarin.Forms;

// The app writes Shadows.CornerRadius unprefixed on a TabHostView; the XAML compiler reads xmlns maps only from assemblies the app's code uses, so this one maps it too.
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2014/forms", "Sharpnado.Shades", AssemblyName = "Sharpnado.Shadows")]

namespace Sharpnado.Presentation.Forms.CustomViews.Tabs
{
    public enum TabType
    {
        Fixed,
        Scrollable
    }

    public class TabHostView : Grid
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabHostView), -1,
                propertyChanged: (b, o, n) => ((TabHostView)b).UpdateSelection());

        public static readonly BindableProperty SegmentedOutlineColorProperty =
            BindableProperty.Create(nameof(SegmentedOutlineColor), typeof(Color), typeof(TabHostView), Color.Default);

        public static readonly BindableProperty ShadesProperty =
            BindableProperty.Create(nameof(Shades), typeof(object), typeof(TabHostView));

        public TabHostView()
        {
            ColumnSpacing = 0;
            RowSpacing = 0;
            Tabs.CollectionChanged += OnTabsChanged;
        }

        public ObservableCollection<TabItem> Tabs { get; } = new ObservableCollection<TabItem>();

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        /// <summary>
        /// This stub lays every tab in an equal star column whatever TabType says, while Sharpnado
        /// puts Scrollable tabs in a horizontal scroll view; TabType, IsSegmented,
        /// SegmentedHasSeparator, SegmentedOutlineColor, CornerRadius and Shades are only stored
        /// here and change nothing on screen.
        /// </summary>
        public TabType TabType { get; set; }

        public bool IsSegmented { get; set; }

        public bool SegmentedHasSeparator { get; set; }

        public Color SegmentedOutlineColor
        {
            get => (Color)GetValue(SegmentedOutlineColorProperty);
            set => SetValue(SegmentedOutlineColorProperty, value);
        }

        public double CornerRadius { get; set; }

        public object Shades
        {
            get => GetValue(ShadesProperty);
            set => SetValue(ShadesProperty, value);
        }

        private void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (TabItem tab in e.NewItems ?? new TabItem[0])
            {
                tab.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => OnTabTapped(tab)) });
            }

            Children.Clear();
            ColumnDefinitions.Clear();
            for (int i = 0; i < Tabs.Count; i++)
            {
                ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                Children.Add(Tabs[i], i, 0);
            }
            UpdateSelection();
        }

        /// <summary>
        /// SelectedIndex is the tapped tab's position among the selectable tabs; a tab that is not selectable leaves it unchanged.
        /// </summary>
        private void OnTabTapped(TabItem tab)
        {
            if (tab.IsSelectable)
                SelectedIndex = Tabs.Where(t => t.IsSelectable).ToList().IndexOf(tab);
        }

        private void UpdateSelection()
        {
            var selectable = Tabs.Where(t => t.IsSelectable).ToList();
            foreach (var tab in Tabs)
            {
                tab.IsSelected = selectable.IndexOf(tab) == SelectedIndex && tab.IsSelectable;
            }
        }
    }

    public class TabItem : ContentView
    {
        public static readonly BindableProperty IsSelectableProperty =
            BindableProperty.Create(nameof(IsSelectable), typeof(bool), typeof(TabItem), true);

        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(TabItem), false);

        public bool IsSelectable
        {
            get => (bool)GetValue(IsSelectableProperty);
            set => SetValue(IsSelectableProperty, value);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }
    }

    /// <summary>
    /// Shows its Label in the selected or unselected colour until a subclass sets its own Content.
    /// </summary>
    public class TabTextItem : TabItem
    {
        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(TabTextItem));

        public static readonly BindableProperty LabelSizeProperty =
            BindableProperty.Create(nameof(LabelSize), typeof(double), typeof(TabTextItem), 14d);

        public static readonly BindableProperty SelectedTabColorProperty =
            BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(TabTextItem), Color.Default);

        public static readonly BindableProperty UnselectedLabelColorProperty =
            BindableProperty.Create(nameof(UnselectedLabelColor), typeof(Color), typeof(TabTextItem), Color.Default);

        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(TabTextItem));

        private protected readonly Label TextLabel = new Label { HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };

        public TabTextItem()
        {
            TextLabel.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding(nameof(Label), source: this));
            TextLabel.SetBinding(Xamarin.Forms.Label.FontSizeProperty, new Binding(nameof(LabelSize), source: this));
            TextLabel.SetBinding(Xamarin.Forms.Label.FontFamilyProperty, new Binding(nameof(FontFamily), source: this));
            Content = TextLabel;
        }

        public string Label
        {
            get => (string)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        public double LabelSize
        {
            get => (double)GetValue(LabelSizeProperty);
            set => SetValue(LabelSizeProperty, value);
        }

        public Color SelectedTabColor
        {
            get => (Color)GetValue(SelectedTabColorProperty);
            set => SetValue(SelectedTabColorProperty, value);
        }

        public Color UnselectedLabelColor
        {
            get => (Color)GetValue(UnselectedLabelColorProperty);
            set => SetValue(UnselectedLabelColorProperty, value);
        }

        public string FontFamily
        {
            get => (string)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(IsSelected) || propertyName == nameof(SelectedTabColor) || propertyName == nameof(UnselectedLabelColor))
                TextLabel.TextColor = IsSelected ? SelectedTabColor : UnselectedLabelColor;
        }
    }

    public class BottomTabItem : TabTextItem
    {
        public static readonly BindableProperty IconImageSourceProperty =
            BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(BottomTabItem));

        public BottomTabItem()
        {
            var icon = new Image();
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(IconImageSource), source: this));
            Content = new StackLayout { Spacing = 0, Children = { icon, TextLabel } };
        }

        public ImageSource IconImageSource
        {
            get => (ImageSource)GetValue(IconImageSourceProperty);
            set => SetValue(IconImageSourceProperty, value);
        }
    }

    /// <summary>
    /// Shows only the child at SelectedIndex and loads it first when it is a lazy view.
    /// </summary>
    public class ViewSwitcher : Grid
    {
        private int _selectedIndex = -1;

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                UpdateVisibility();
            }
        }

        /// <summary>
        /// Animate is only stored in this stub, so a newly selected child simply becomes visible,
        /// while Sharpnado's ViewSwitcher animates the change when Animate is set.
        /// </summary>
        public bool Animate { get; set; }

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            UpdateVisibility();
        }

        private void UpdateVisibility()
        {
            for (int i = 0; i < Children.Count; i++)
            {
                var selected = i == SelectedIndex;
                if (selected && Children[i] is ILazyView lazyView && !lazyView.IsLoaded)
                    lazyView.LoadView();
                Children[i].IsVisible = selected;
            }
        }
    }
}
