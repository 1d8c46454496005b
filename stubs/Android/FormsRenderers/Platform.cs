// Stand-in of the Android host: Xamarin.Forms.Platform.Android renderer lookup; a native view sits where Forms laid its element out.
using Xamarin.Forms;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }

        global::Android.Views.View View { get; }
    }

    public static class Platform
    {
        /// <summary>The renderer of an element that is on a page; null while it is not.</summary>
        public static IVisualElementRenderer GetRenderer(VisualElement element)
        {
            double x = 0, y = 0;
            Element root = null;
            for (Element e = element; e != null; e = e.Parent)
            {
                if (e is VisualElement v)
                {
                    x += v.X + v.TranslationX;
                    y += v.Y + v.TranslationY;
                }

                if (e is ScrollView scroll && e != element)
                {
                    x -= scroll.ScrollX;
                    y -= scroll.ScrollY;
                }

                if (e is Page)
                    root = e;
            }

            if (root == null)
                return null;

            var density = global::Android.Content.Res.Resources.System.DisplayMetrics.Density;
            var view = new global::Android.Views.ViewGroup
            {
                Left = (int)(x * density),
                Top = (int)((y + global::Android.Content.Res.Resources.StatusBarHeightDp) * density),
                Width = (int)(element.Width * density),
                Height = (int)(element.Height * density),
            };
            return new ElementRenderer(element, view);
        }

        class ElementRenderer : IVisualElementRenderer
        {
            public ElementRenderer(VisualElement element, global::Android.Views.View view)
            {
                Element = element;
                View = view;
            }

            public VisualElement Element { get; }

            public global::Android.Views.View View { get; }
        }
    }

    public static class RendererExtensions
    {
        public static IVisualElementRenderer GetRenderer(this VisualElement self) => Platform.GetRenderer(self);
    }

    public class ElementChangedEventArgs<TElement> : System.EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement NewElement { get; }

        public TElement OldElement { get; }
    }

    /// <summary>Base of Android effects: Container and Control are the native views of the element.</summary>
    public abstract class PlatformEffect : PlatformEffect<global::Android.Views.ViewGroup, global::Android.Views.View>
    {
    }
}
