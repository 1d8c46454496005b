// Stand-in of Rg.Plugins.Popup.Services.PopupNavigation: the popup stack (top = last), changed on the main thread only.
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

        public Task PushAsync(PopupPage page, bool animate = true) => OnMainThread(() => Push(page, animate));

        public Task RemovePageAsync(PopupPage page, bool animate = true) => OnMainThread(() => Remove(page, animate));

        async Task Push(PopupPage page, bool animate)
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

        async Task Remove(PopupPage page, bool animate)
        {
            if (!_stack.Contains(page))
                throw new InvalidOperationException("The popup is not on the popup stack.");

            await page.Disappear(animate);
            _stack.Remove(page);
            page.SendDisappearing();
        }

        /// <summary>
        /// As the plugin does (InvokeThreadSafe): the stack and the page are touched on the main thread only, whichever thread
        /// the caller is on (a ContinueWith on the thread pool, say), never beside the platform's frame.
        /// </summary>
        static Task OnMainThread(Func<Task> action)
        {
            if (!Device.IsInvokeRequired)
                return action();
            var done = new TaskCompletionSource<bool>();
            Device.BeginInvokeOnMainThread(async () =>
            {
                try
                {
                    await action();
                    done.SetResult(true);
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }
    }
}
