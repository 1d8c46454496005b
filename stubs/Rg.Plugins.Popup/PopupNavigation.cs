// Stand-in of Rg.Plugins.Popup.Services.PopupNavigation: the popup stack (top = last).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        public static PopupNavigation Instance { get; } = new PopupNavigation();

        private readonly List<PopupPage> _stack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _stack;

        public async Task PushAsync(PopupPage page, bool animate = true)
        {
            if (_stack.Contains(page))
                throw new InvalidOperationException("The popup is already on the popup stack.");

            _stack.Add(page);
            page.Parent = Application.Current;
            var mainPage = Application.Current?.MainPage;
            if (mainPage != null && mainPage.Width > 0)
                page.Layout(mainPage.Bounds);
            page.SendAppearing();
            await page.Appear(animate);
        }

        public async Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (!_stack.Contains(page))
                throw new InvalidOperationException("The popup is not on the popup stack.");

            await page.Disappear(animate);
            _stack.Remove(page);
            page.SendDisappearing();
        }
    }
}
