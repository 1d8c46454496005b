// Stand-in of the Android host: Xamarin.Forms.Platform.Android renderer lookup; a native view sits where Forms laid its element out,
// and the element's effects are attached to it.
using System.Runtime.CompilerServices;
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
        static readonly ConditionalWeakTable<VisualElement, ElementRenderer> renderers = new ConditionalWeakTable<VisualElement, ElementRenderer>();

        /// <summary>
        /// The renderer of an element that is on a page, made once per element (which attaches its effects to the
        /// renderer's view) and moved to where the element now is; null while it is not on a page.
        /// </summary>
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
            if (!renderers.TryGetValue(element, out var renderer))
            {
                renderer = new ElementRenderer(element, new global::Android.Views.ViewGroup());
                renderers.Add(element, renderer);
                element.EffectControlProvider = renderer;
            }
            var view = renderer.View;
            view.Left = (int)(x * density);
            view.Top = (int)((y + global::Android.Content.Res.Resources.StatusBarHeightDp) * density);
            view.Width = (int)(element.Width * density);
            view.Height = (int)(element.Height * density);
            return renderer;
        }

        /// <summary>
        /// As Forms' VisualElementRenderer: setting it as the element's effect control provider makes Forms resolve each
        /// effect and register it here; a platform effect gets the renderer's view as its container (layouts have no control).
        /// </summary>
        class ElementRenderer : IVisualElementRenderer, IEffectControlProvider
        {
            readonly global::Android.Views.ViewGroup container;

            public ElementRenderer(VisualElement element, global::Android.Views.ViewGroup view)
            {
                Element = element;
                container = view;
            }

            public VisualElement Element { get; }

            public global::Android.Views.View View => container;

            void IEffectControlProvider.RegisterEffect(Effect effect)
            {
                if (effect is PlatformEffect platformEffect)
                    platformEffect.SetContainer(container);
            }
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
