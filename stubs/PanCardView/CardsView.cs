// Stand-in of PanCardView's card views: CardsView shows the item at SelectedIndex through ItemTemplate; a swipe moves to the next or previous card.
using System.Collections;
using System.Collections.Specialized;
using System.Linq;
using PanCardView.Controls;
using PanCardView.Enums;
using PanCardView.EventArgs;
using PanCardView.Processors;
using Xamarin.Forms;

namespace PanCardView
{
    public delegate void CardsViewItemAppearingHandler(CardsView view, ItemAppearingEventArgs args);

    public delegate void CardsViewItemAppearedHandler(CardsView view, ItemAppearedEventArgs args);

    public delegate void CardsViewItemSwipedHandler(CardsView view, ItemSwipedEventArgs args);

    public class CardsView : Grid
    {
        private IEnumerable _itemsSource;
        private DataTemplate _itemTemplate;
        private int _selectedIndex;
        private bool _appearPending;

        public CardsView()
        {
            // Cards change only on a whole swipe gesture in this stub, unlike PanCardView, which
            // follows a pan and moves the card along with the finger.
            GestureRecognizers.Add(new SwipeGestureRecognizer { Direction = SwipeDirection.Left, Command = new Command(() => Swipe(ItemSwipeDirection.Left)) });
            GestureRecognizers.Add(new SwipeGestureRecognizer { Direction = SwipeDirection.Right, Command = new Command(() => Swipe(ItemSwipeDirection.Right)) });
        }

        public event CardsViewItemAppearingHandler ItemAppearing;

        public event CardsViewItemAppearedHandler ItemAppeared;

        public event CardsViewItemSwipedHandler ItemSwiped;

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
                ShowSelected();
            }
        }

        public DataTemplate ItemTemplate
        {
            get => _itemTemplate;
            set
            {
                _itemTemplate = value;
                ShowSelected();
            }
        }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                _selectedIndex = value;
                ShowSelected();
            }
        }

        public bool IsCyclical { get; set; }

        /// <summary>
        /// These gesture switches are stored but never read in this stub; only
        /// IsUserInteractionEnabled and IsCyclical change how a swipe behaves.
        /// </summary>
        public bool IsVerticalSwipeEnabled { get; set; } = true;

        public bool IsPanInteractionEnabled { get; set; } = true;

        public bool IsUserInteractionEnabled { get; set; } = true;

        public bool IsPanSwipeEnabled { get; set; } = true;

        public object SelectedItem => SelectedIndex >= 0 ? ItemsSource?.Cast<object>().ElementAtOrDefault(SelectedIndex) : null;

        public View CurrentView { get; private set; }

        /// <summary>
        /// Cards change at once, so no automatic move is ever running.
        /// </summary>
        public bool IsAutoInteractionRunning => false;

        protected override void OnChildAdded(Element child)
        {
            base.OnChildAdded(child);
            if (child is IndicatorsControl indicators)
                indicators.Update(ItemsSource?.Cast<object>().Count() ?? 0, SelectedIndex);
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowSelected();
        }

        private void ShowSelected()
        {
            if (CurrentView != null)
                Children.Remove(CurrentView);
            CurrentView = null;

            var item = SelectedItem;
            if (item != null && ItemTemplate != null)
            {
                // Only the selected card's view is built here, whereas PanCardView also keeps
                // views of the neighbouring cards ready.
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, this) : ItemTemplate;
                CurrentView = (View)template.CreateContent();
                CurrentView.BindingContext = item;
                Children.Insert(0, CurrentView);
                // The card appears on the main thread once it is laid out on screen, not while the view is being built.
                _appearPending = true;
                if (Width > 0)
                    Device.BeginInvokeOnMainThread(Appear);
            }

            foreach (var indicators in Children.OfType<IndicatorsControl>())
            {
                indicators.Update(ItemsSource?.Cast<object>().Count() ?? 0, SelectedIndex);
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            if (_appearPending)
                Device.BeginInvokeOnMainThread(Appear);
        }

        private void Appear()
        {
            if (!_appearPending || CurrentView == null)
                return;
            _appearPending = false;
            // Appearing and Appeared fire back to back in this stub, with no move animation
            // between them as in PanCardView.
            ItemAppearing?.Invoke(this, new ItemAppearingEventArgs(CurrentView.BindingContext));
            ItemAppeared?.Invoke(this, new ItemAppearedEventArgs(CurrentView.BindingContext));
        }

        private void Swipe(ItemSwipeDirection direction)
        {
            var count = ItemsSource?.Cast<object>().Count() ?? 0;
            if (!IsUserInteractionEnabled || count == 0)
                return;

            var next = SelectedIndex + (direction == ItemSwipeDirection.Left ? 1 : -1);
            if (IsCyclical)
                next = (next + count) % count;
            if (next < 0 || next >= count)
                return;

            SelectedIndex = next;
            ItemSwiped?.Invoke(this, new ItemSwipedEventArgs(direction));
        }
    }

    /// <summary>
    /// The carousel and cube variants behave exactly like CardsView in this stub, without their own
    /// slide or cube animations.
    /// </summary>
    public class CarouselView : CardsView
    {
    }

    public class CubeView : CardsView
    {
    }

    public class CoverFlowView : CardsView
    {
        /// <summary>
        /// The processors shape the cards beside the current one; only the current card is shown here.
        /// </summary>
        public CoverFlowView(BaseCoverFlowFrontViewProcessor frontViewProcessor, BaseCoverFlowBackViewProcessor backViewProcessor)
        {
        }

        /// <summary>
        /// Stored only; the stub never shifts the cards by this value.
        /// </summary>
        public double PositionShiftValue { get; set; }
    }
}

namespace PanCardView.Enums
{
    public enum ItemSwipeDirection
    {
        Left,
        Right,
        Up,
        Down
    }
}

namespace PanCardView.EventArgs
{
    public class ItemAppearingEventArgs : System.EventArgs
    {
        public ItemAppearingEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }

    public class ItemAppearedEventArgs : System.EventArgs
    {
        public ItemAppearedEventArgs(object item)
        {
            Item = item;
        }

        public object Item { get; }
    }

    public class ItemSwipedEventArgs : System.EventArgs
    {
        public ItemSwipedEventArgs(PanCardView.Enums.ItemSwipeDirection direction)
        {
            Direction = direction;
        }

        public PanCardView.Enums.ItemSwipeDirection Direction { get; }
    }
}

namespace PanCardView.Processors
{
    public class BaseCoverFlowFrontViewProcessor
    {
        public double ScaleFactor { get; set; } = 1;

        public double OpacityFactor { get; set; } = 1;
    }

    public class BaseCoverFlowBackViewProcessor
    {
        public double ScaleFactor { get; set; } = 1;

        public double OpacityFactor { get; set; } = 1;
    }
}
