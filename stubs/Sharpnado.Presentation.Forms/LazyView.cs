// Stand-in of Sharpnado.Presentation.Forms.CustomViews.LazyView<T>: a ContentView that builds its T only when loaded.
using Xamarin.Forms;

namespace Sharpnado.Presentation.Forms.CustomViews
{
    public interface ILazyView
    {
        View Content { get; }

        bool IsLoaded { get; }

        void LoadView();
    }

    public class LazyView<T> : ContentView, ILazyView
        where T : View, new()
    {
        public bool Animate { get; set; }

        public bool IsLoaded { get; private set; }

        public void LoadView()
        {
            IsLoaded = true;
            var view = new T();
            if (Animate)
            {
                view.Opacity = 0;
                view.FadeTo(1, 250);
            }
            Content = view;
        }
    }
}
