using System.Threading.Tasks;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace QuoteTest.Components.ReflectPrinciplesApp.Popups.Animations
{
    /// <summary>
    /// Slides the popup content in from PositionIn and out to PositionOut. Unlike the package's
    /// animations it leaves the page background alone, so nothing fades.
    /// </summary>
    public class MoveNoFadeAnimation : IPopupAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Bottom;
        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Bottom;

        public uint DurationIn { get; set; } = 300;
        public uint DurationOut { get; set; } = 300;

        public Easing EasingIn { get; set; } = Easing.SinOut;
        public Easing EasingOut { get; set; } = Easing.SinIn;

        public void Preparing(View content, PopupPage page)
        {
            Point offset = GetOffset(PositionIn, page);
            content.TranslationX = offset.X;
            content.TranslationY = offset.Y;
        }

        public Task Appearing(View content, PopupPage page)
        {
            return content.TranslateTo(0, 0, DurationIn, EasingIn);
        }

        public Task Disappearing(View content, PopupPage page)
        {
            Point offset = GetOffset(PositionOut, page);
            return content.TranslateTo(offset.X, offset.Y, DurationOut, EasingOut);
        }

        public void Disposing(View content, PopupPage page)
        {
            content.TranslationX = 0;
            content.TranslationY = 0;
        }

        /// <summary>
        /// Where the content sits when fully outside the page on the given side; Center stays put.
        /// </summary>
        private static Point GetOffset(MoveAnimationOptions position, PopupPage page)
        {
            switch (position)
            {
                case MoveAnimationOptions.Right:
                    return new Point(page.Width, 0);
                case MoveAnimationOptions.Top:
                    return new Point(0, -page.Height);
                case MoveAnimationOptions.Bottom:
                    return new Point(0, page.Height);
                default:
                    return Point.Zero;
            }
        }
    }
}
