// Stand-in of AiForms.Layouts.RepeatableWrapLayout: builds one view per item from ItemTemplate and wraps them into rows.
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Windows.Input;
using Xamarin.Forms;

namespace AiForms.Layouts
{
    /// <summary>
    /// These are plain properties here. AiForms.Layouts declares them as bindable properties, so
    /// XAML bindings on them take effect only with the library.
    /// </summary>
    public class RepeatableWrapLayout : Layout<View>
    {
        private double _spacing;
        private IEnumerable _itemsSource;
        private DataTemplate _itemTemplate;

        public double Spacing
        {
            get => _spacing;
            set
            {
                _spacing = value;
                InvalidateLayout();
            }
        }

        /// <summary>
        /// Setting the same list again after changing it must show the change, so every set rebuilds.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get => _itemsSource;
            set
            {
                if (_itemsSource is INotifyCollectionChanged oldSource)
                    oldSource.CollectionChanged -= OnCollectionChanged;
                _itemsSource = value;
                if (_itemsSource is INotifyCollectionChanged newSource)
                    newSource.CollectionChanged += OnCollectionChanged;
                Rebuild();
            }
        }

        public DataTemplate ItemTemplate
        {
            get => _itemTemplate;
            set
            {
                _itemTemplate = value;
                Rebuild();
            }
        }

        public ICommand ItemTapCommand { get; set; }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            Rebuild();
        }

        private void Rebuild()
        {
            Children.Clear();
            if (ItemsSource == null || ItemTemplate == null)
                return;

            foreach (var item in ItemsSource)
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                var view = (View)template.CreateContent();
                view.BindingContext = item;
                view.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => ItemTapCommand?.Execute(item)) });
                Children.Add(view);
            }
        }

        protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
        {
            var size = Arrange(0, 0, widthConstraint - Padding.HorizontalThickness, false);
            return new SizeRequest(new Size(size.Width + Padding.HorizontalThickness, size.Height + Padding.VerticalThickness));
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            Arrange(x, y, width, true);
        }

        private Size Arrange(double left, double top, double width, bool place)
        {
            double x = 0, y = 0, rowHeight = 0, usedWidth = 0;
            foreach (var child in Children)
            {
                if (!child.IsVisible)
                    continue;
                var size = child.Measure(width, double.PositiveInfinity, MeasureFlags.IncludeMargins).Request;
                if (x > 0 && x + size.Width > width)
                {
                    x = 0;
                    y += rowHeight + Spacing;
                    rowHeight = 0;
                }
                if (place)
                    LayoutChildIntoBoundingRegion(child, new Rectangle(left + x, top + y, size.Width, size.Height));
                usedWidth = Math.Max(usedWidth, x + size.Width);
                x += size.Width + Spacing;
                rowHeight = Math.Max(rowHeight, size.Height);
            }
            return new Size(usedWidth, y + rowHeight);
        }
    }
}
