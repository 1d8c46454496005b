// Stand-in of Rg.Plugins.Popup.Animations: move, scale and fade animations run with Xamarin.Forms view animations.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations.Base;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Animations.Base
{
    public abstract class BaseAnimation : IPopupAnimation
    {
        public uint DurationIn { get; set; } = 200;

        public uint DurationOut { get; set; } = 200;

        public Easing EasingIn { get; set; } = Easing.Linear;

        public Easing EasingOut { get; set; } = Easing.Linear;

        public abstract void Preparing(View content, PopupPage page);

        public abstract void Disposing(View content, PopupPage page);

        public abstract Task Appearing(View content, PopupPage page);

        public abstract Task Disappearing(View content, PopupPage page);
    }
}

namespace Rg.Plugins.Popup.Animations
{
    public class MoveAnimation : BaseAnimation
    {
        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Bottom;

        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Bottom;

        public override void Preparing(View content, PopupPage page)
        {
            var offset = Offset(PositionIn, page);
            content.TranslationX = offset.X;
            content.TranslationY = offset.Y;
        }

        public override void Disposing(View content, PopupPage page)
        {
            // Resets to zero, whereas the plugin restores the translation the content had before
            // Preparing.
            content.TranslationX = 0;
            content.TranslationY = 0;
        }

        public override Task Appearing(View content, PopupPage page)
        {
            return content.TranslateTo(0, 0, DurationIn, EasingIn);
        }

        public override Task Disappearing(View content, PopupPage page)
        {
            var offset = Offset(PositionOut, page);
            return content.TranslateTo(offset.X, offset.Y, DurationOut, EasingOut);
        }

        private static Point Offset(MoveAnimationOptions position, PopupPage page)
        {
            switch (position)
            {
                case MoveAnimationOptions.Left: return new Point(-page.Width, 0);
                case MoveAnimationOptions.Right: return new Point(page.Width, 0);
                case MoveAnimationOptions.Top: return new Point(0, -page.Height);
                case MoveAnimationOptions.Bottom: return new Point(0, page.Height);
                default: return Point.Zero;
            }
        }
    }

    public class ScaleAnimation : BaseAnimation
    {
        public double ScaleIn { get; set; } = 0.8;

        public double ScaleOut { get; set; } = 0.8;

        /// <summary>
        /// PositionIn and PositionOut are never read in this stub, so this animation never slides
        /// the content. The plugin's ScaleAnimation also moves the content from these positions.
        /// </summary>
        public MoveAnimationOptions PositionIn { get; set; } = MoveAnimationOptions.Center;

        public MoveAnimationOptions PositionOut { get; set; } = MoveAnimationOptions.Center;

        public override void Preparing(View content, PopupPage page)
        {
            content.Scale = ScaleIn;
            content.Opacity = 0;
        }

        public override void Disposing(View content, PopupPage page)
        {
            content.Scale = 1;
            content.Opacity = 1;
        }

        public override Task Appearing(View content, PopupPage page)
        {
            return Task.WhenAll(content.ScaleTo(1, DurationIn, EasingIn), content.FadeTo(1, DurationIn, EasingIn));
        }

        public override Task Disappearing(View content, PopupPage page)
        {
            return Task.WhenAll(content.ScaleTo(ScaleOut, DurationOut, EasingOut), content.FadeTo(0, DurationOut, EasingOut));
        }
    }

    public class FadeAnimation : BaseAnimation
    {
        public override void Preparing(View content, PopupPage page)
        {
            content.Opacity = 0;
        }

        public override void Disposing(View content, PopupPage page)
        {
            content.Opacity = 1;
        }

        public override Task Appearing(View content, PopupPage page)
        {
            return content.FadeTo(1, DurationIn, EasingIn);
        }

        public override Task Disappearing(View content, PopupPage page)
        {
            return content.FadeTo(0, DurationOut, EasingOut);
        }
    }
}
