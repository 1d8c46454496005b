// Stand-in of Xamarin.CommunityToolkit.UI.Views.Expander: a header whose tap shows or hides the content, built from ContentTemplate on first expand.
using System;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]

namespace Xamarin.CommunityToolkit.UI.Views
{
    [ContentProperty(nameof(Content))]
    public class Expander : StackLayout
    {
        private readonly TapGestureRecognizer _headerTap;
        private View _header;
        private View _content;
        private bool _isExpanded;

        public Expander()
        {
            Spacing = 0;
            _headerTap = new TapGestureRecognizer { Command = new Command(OnHeaderTapped) };
        }

        public event EventHandler Tapped;

        public View Header
        {
            get => _header;
            set
            {
                _header?.GestureRecognizers.Remove(_headerTap);
                _header = value;
                _header?.GestureRecognizers.Add(_headerTap);
                Rebuild();
            }
        }

        public View Content
        {
            get => _content;
            set
            {
                _content = value;
                Rebuild();
            }
        }

        public DataTemplate ContentTemplate { get; set; }

        /// <summary>
        /// A plain property in this stub with no animation: the content shows or hides at once,
        /// unlike the toolkit's Expander, which animates and is bindable.
        /// </summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                Rebuild();
            }
        }

        public void ForceUpdateSize()
        {
            InvalidateLayout();
        }

        private void OnHeaderTapped()
        {
            if (!IsEnabled)
                return;
            IsExpanded = !IsExpanded;
            Tapped?.Invoke(this, EventArgs.Empty);
        }

        private void Rebuild()
        {
            if (IsExpanded && _content == null && ContentTemplate != null)
                _content = (View)ContentTemplate.CreateContent();

            Children.Clear();
            if (_header != null)
                Children.Add(_header);
            if (_content != null)
            {
                _content.IsVisible = IsExpanded;
                Children.Add(_content);
            }
        }
    }
}
