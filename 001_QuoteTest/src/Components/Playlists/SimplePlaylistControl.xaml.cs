/*
 * Shows a tappable playlist card made of a title label and a background image control, both driven
 * by one PlaylistWrapper. The playlist arrives through the Playlist setter or as the
 * BindingContext. Each arrival reruns UpdateView to refresh visibility, title and background, as
 * does each ModelUpdated event from the shared PlaylistsModel while the control has a parent. The
 * two bindable properties forward their values into the child controls, which hold the real state.
 */
using QuoteTest.Scripts.Messages.Playlists;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Utilities.Analytics;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Playlists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimplePlaylistControl : ContentView
    {
        /// <summary>
        /// The changed callback copies each set value into the title label, which is where the size
        /// is actually stored.
        /// </summary>
        public static readonly BindableProperty TitleFontSizeProperty =
            BindableProperty.Create(nameof(TitleFontSize),
                       typeof(double),
                       typeof(SimplePlaylistControl),
                       defaultValue: 15.0, defaultBindingMode: BindingMode.TwoWay, propertyChanged: TitleFontSizePropertyChanged);

        public static readonly BindableProperty ExpandedAndContentCenteredProperty =
                   BindableProperty.Create("bool",
                              typeof(bool),
                              typeof(SimplePlaylistControl),
                              defaultValue: false, defaultBindingMode: BindingMode.TwoWay, propertyChanged: ExpandedAndContentCenteredPropertyChanged);

        /// <summary>
        /// Read by both UpdateView and OnClick; null means the card is hidden.
        /// </summary>
        private PlaylistWrapper playlist;

        public PlaylistWrapper Playlist
        {
            get
            {
                return playlist;
            }
            set
            {
                playlist = value;
                // Every assignment redraws, even when the same wrapper is assigned again.
                UpdateView();
            }
        }

        public double TitleFontSize
        {
            get
            {
                // Reads the label rather than the bindable property's stored value, so the two can
                // differ if the label is changed through CoverTitle.
                return LblCoverTitle.FontSize;
            }
            set
            {
                LblCoverTitle.FontSize = value;
            }
        }

        /// <summary>
        /// Raised only after the popup task has completed, not at the moment of the tap.
        /// </summary>
        public event EventHandler OnClickHandler;

        private static void TitleFontSizePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (SimplePlaylistControl)bindable;
            var value = (double)newValue;
            control.TitleFontSize = value;
        }

        public bool ExpandedAndContentCentered
        {
            get
            {
                return Background.ExpandedAndContentCentered;
            }

            set
            {
                Background.ExpandedAndContentCentered = value;
            }
        }

        private static void ExpandedAndContentCenteredPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (SimplePlaylistControl)bindable;
            var value = (bool)newValue;
            control.ExpandedAndContentCentered = value;
        }

        public SimplePlaylistControl()
        {
            InitializeComponent();
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            // Subscribes to the shared model while attached, so the card redraws whenever playlist data changes.
            // The singleton holds a reference to this control only while it has a parent.
            PlaylistsModel.Instance.ModelUpdated -= UpdateView;
            if (Parent != null)
            {
                PlaylistsModel.Instance.ModelUpdated += UpdateView;
                UpdateView();
            }
        }

        /// <summary>
        /// Exposes the child controls so callers can adjust them directly.
        /// </summary>
        public PlaylistImageControl BackgroundImageControl => Background;
        public Label CoverTitle => LblCoverTitle;

        private async void OnClick(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.Playlist);
            // Awaited, so OnClickHandler waits until the popup call finishes.
            await PlaylistUtil.OpenPopup(playlist, true);
            OnClickHandler?.Invoke(this, e);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Any other context, including null, is ignored and the previous playlist stays shown.
            if (BindingContext is PlaylistWrapper playlistWrapper)
            {
                Playlist = playlistWrapper;
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (string.IsNullOrEmpty(propertyName))
                return;

            // Keeps the background's requested width in step with the card's; other property names
            // do nothing here.
            if (propertyName == nameof(WidthRequest))
            {
                Background.WidthRequest = WidthRequest;
            }
        }

        private void UpdateView()
        {
            // A null playlist hides the card and returns early, leaving the old title and
            // background in place.
            IsVisible = playlist != null;
            if (playlist == null)
                return;

            // Author playlists get a centred title; every other type aligns it to the start.
            LblCoverTitle.HorizontalTextAlignment = playlist.Type == PlaylistType.Author ? TextAlignment.Center : TextAlignment.Start;
            LblCoverTitle.Text = playlist.CoverTitle;

            Background.Playlist = playlist;
        }

        ~SimplePlaylistControl()
        {
            // While subscribed, the singleton's event holds this control, so this only runs after
            // OnParentSet has already detached it.
            PlaylistsModel.Instance.ModelUpdated -= UpdateView;
        }
    }
}
