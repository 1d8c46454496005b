/*
 * Wraps a circular frame holding an icon image, exposing the icon's margin and font glyph as plain
 * properties and copying the view's requested width onto the inner frame.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Utilities.Components
{
	public partial class CircleFrameWithIcon : ContentView
	{
		public Thickness IconMargin
		{
			get
			{
				return IconImage.Margin;
			}
			set
			{
				IconImage.Margin = value;
			}
		}

		public string GlyphIcon
		{
			get
			{
				// The cast requires the XAML to give the image a FontImageSource; the glyph is
				// changed on that existing source object.
				return ((FontImageSource)IconImage.Source).Glyph;
			}
			set
			{
				((FontImageSource)IconImage.Source).Glyph = value;
			}
		}

		public CircleFrameWithIcon()
		{
			InitializeComponent();
		}

		protected override void OnPropertyChanged([global::System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			base.OnPropertyChanged(propertyName);
			// Each new WidthRequest on this view is copied to the inner frame.
			if (propertyName == "WidthRequest")
			{
				((VisualElement)PhotoGalleryFrame).WidthRequest = ((VisualElement)this).WidthRequest;
			}
		}
	}
}
