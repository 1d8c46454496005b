// Stand-in of Rg.Plugins.Popup.Pages.PopupPage: a ContentPage shown above the main page on the popup stack.
using System.Threading.Tasks;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Interfaces.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Pages")]
[assembly: XmlnsDefinition("http://rotorgames.com", "Rg.Plugins.Popup.Animations")]

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public bool CloseWhenBackgroundIsClicked { get; set; } = true;

        public bool BackgroundInputTransparent { get; set; }

        public bool HasSystemPadding { get; set; } = true;

        public bool HasKeyboardOffset { get; set; } = true;

        public double KeyboardOffset { get; set; }

        public IPopupAnimation Animation { get; set; }

        public Thickness SystemPadding { get; } = new Thickness(0);

        public PaddingSide SystemPaddingSides { get; } = PaddingSide.Left | PaddingSide.Top | PaddingSide.Right | PaddingSide.Bottom;

        /// <summary>
        /// The platform calls this for a tap outside the content; the popup closes when the page says so.
        /// </summary>
        public void SendBackgroundClick()
        {
            if (OnBackgroundClicked())
                _ = PopupNavigation.Instance.RemovePageAsync(this);
        }

        protected virtual bool OnBackgroundClicked()
        {
            return CloseWhenBackgroundIsClicked;
        }

        protected virtual void OnAppearingAnimationEnd()
        {
        }

        /// <summary>
        /// Not handled by default, so the back button closes the popup.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return false;
        }

        internal async Task Appear(bool animate)
        {
            if (animate && Animation != null && Content != null)
            {
                Animation.Preparing(Content, this);
                await Animation.Appearing(Content, this);
            }
            OnAppearingAnimationEnd();
        }

        internal async Task Disappear(bool animate)
        {
            if (animate && Animation != null && Content != null)
            {
                await Animation.Disappearing(Content, this);
                Animation.Disposing(Content, this);
            }
        }
    }
}
