/*
 * Displays a playlist's cover image inside a frame, with an optional overlay image and a lock
 * icon. Bindable properties pass new values through static change callbacks into plain properties,
 * which write straight to the Image, OverlayImage and ImageFrame elements. Assigning Playlist
 * stores the wrapper, sets book styling, copies its image, then calls UpdateSize and UpdateLock,
 * both of which read the stored playlist field. UpdateSize also runs whenever WidthRequest
 * changes, so the frame and the control's height follow the requested width.
 */
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Playlists;
using QuoteTest.Scripts.Messages.Playlists;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Runtime.CompilerServices;

namespace QuoteTest.Components.Playlists
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlaylistImageControl : ContentView
    {
        public static readonly BindableProperty ImageSourceProperty =
            BindableProperty.Create("ImageSource", typeof(ImageSource), typeof(PlaylistImageControl), default(ImageSource) ?? "no_image.jpg", BindingMode.OneWay, null, ImageSourcePropertyChanged);
        public static readonly BindableProperty OverlayImageSourceProperty =
            BindableProperty.Create("ImageSource", typeof(ImageSource), typeof(PlaylistImageControl), null, BindingMode.OneWay, null, OverlayImagePropertyChanged);
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create("CornerRadius", typeof(float), typeof(PlaylistImageControl), null, BindingMode.OneWay, null, CornerRadiusPropertyChanged);
        public static readonly BindableProperty ExpandedAndContentCenteredProperty =
            BindableProperty.Create("bool", typeof(bool), typeof(PlaylistImageControl), false, BindingMode.OneWay, null, ExpandedAndContentCenteredPropertyChanged);

        /// <summary>
        /// Reads and writes the Image element itself; a bound value reaches it only through
        /// ImageSourcePropertyChanged.
        /// </summary>
        public ImageSource ImageSource
        {
            get => Image.Source;
            set => Image.Source = value;
        }

        private static void ImageSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (PlaylistImageControl)bindable;
            var imageSource = (ImageSource)newValue;
            control.ImageSource = imageSource;
        }

        public ImageSource OverlayImageSource
        {
            get => OverlayImage.Source;
            set => OverlayImage.Source = value;
        }

        private static void OverlayImagePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (PlaylistImageControl)bindable;
            var imageSource = (ImageSource)newValue;
            control.OverlayImageSource = imageSource;
        }

        /// <summary>
        /// Backed by ImageFrame's radius, but every UpdateSize call overwrites it, so a value set
        /// here lasts only until the next width, playlist or ExpandedAndContentCentered change.
        /// </summary>
        public float CornerRadius
        {
            get => ImageFrame.CornerRadius;
            set => ImageFrame.CornerRadius = value;
        }

        private static void CornerRadiusPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (PlaylistImageControl)bindable;
            var cornerRadius = (float)newValue;
            control.CornerRadius = cornerRadius;
        }


        /// <summary>
        /// Backing field for ExpandedAndContentCentered; UpdateSize reads it only for author
        /// playlists, where it decides whether the control's height is set.
        /// </summary>
        private bool expandedAndContentCentered = false;
        public bool ExpandedAndContentCentered
        {
            get => expandedAndContentCentered;
            set
            {
                expandedAndContentCentered = value;
                UpdateSize();
            }
        }

        private static void ExpandedAndContentCenteredPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (PlaylistImageControl)bindable;
            var expandedAndContentCentered = (bool)newValue;
            control.ExpandedAndContentCentered = expandedAndContentCentered;
        }

        private PlaylistWrapper playlist;
        /// <summary>
        /// Write-only; the steps run in order so UpdateSize and UpdateLock see the new playlist.
        /// </summary>
        public PlaylistWrapper Playlist
        {
            set
            {
                playlist = value;

                bool isBook = playlist.Type == PlaylistType.BookPlaylist;

                // Book playlists get square corners here, and UpdateSize below sets the radius
                // again from the playlist kind.
                CornerRadius = isBook ? 0 : CornerRadius;

                OverlayImageSource = isBook ? "book_frame.png" : null;

                ImageSource = playlist.ImageSource;

                UpdateSize();
                UpdateLock();
            }
        }


        /// <summary>
        /// Shows the lock only when the playlist does not show all quotes and the lock setting is
        /// on. The author check comes before the book check, so an author playlist takes the
        /// centered placement.
        /// </summary>
        private void UpdateLock()
        {
            if (playlist == null)
            {
                imgLock.IsVisible = false;
                return;
            }
            else if (!playlist.ShowAllQuotes && SettingsModel.Instance.DynamicSettings.ShowLocksOnPlaylists)
            {
                imgLock.IsVisible = true;
                if (playlist.IsAuthor)
                {
                    imgLock.Margin = new Thickness(0, 0, 0, 5);
                    imgLock.HorizontalOptions = LayoutOptions.CenterAndExpand;
                }
                else if (playlist.IsBook)
                {
                    imgLock.Margin = new Thickness(8, 0, 0, 13);
                    imgLock.HorizontalOptions = LayoutOptions.StartAndExpand;
                }
                else
                {
                    imgLock.Margin = new Thickness(5, 0, 0, 5);
                    imgLock.HorizontalOptions = LayoutOptions.StartAndExpand;
                }
            }
            else
            {
                imgLock.IsVisible = false;
            }
        }

        /// <summary>
        /// Authors get a circular image: the radius is half the width and the frame is square. For
        /// example, a width of 100 gives a radius of 50, a 100 by 100 frame and, when expanded, a
        /// control height of 150. Other playlists get a frame 1.5 times as tall as it is wide, with
        /// radius 0 for books and 5 otherwise. Math.Max keeps the radius at 0 while WidthRequest is
        /// still unset (-1).
        /// </summary>
        private void UpdateSize()
        {
            if (playlist?.Type == PlaylistType.Author)
            {
                CornerRadius = (float)(System.Math.Max(WidthRequest, 0) / 2.0);
                if (ExpandedAndContentCentered)
                {
                    // When not expanded, the control's HeightRequest is left as it was.
                    HeightRequest = WidthRequest * 1.5;
                }
                ImageFrame.WidthRequest = WidthRequest;
                ImageFrame.HeightRequest = WidthRequest;
            }
            else
            {
                CornerRadius = playlist != null && playlist.IsBook ? 0 : 5;

                ImageFrame.WidthRequest = WidthRequest;
                ImageFrame.HeightRequest = 1.5 * WidthRequest;
                HeightRequest = 1.5 * WidthRequest;
            }
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // Only WidthRequest changes trigger a recalculation; a change to HeightRequest does
            // not.
            if (WidthRequestProperty.PropertyName.Equals(propertyName))
            {
                UpdateSize();
            }
        }

        public PlaylistImageControl()
        {
            // Creates the named elements that every property setter and update method writes to.
            InitializeComponent();
        }
    }
}
