/*
 * Shows a modal rate-this-app prompt and reports the user's answer through a callback. The button
 * reports true and the icon tap reports false, and each handler closes the popup first.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Components.Utilities;

using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.RateThisApp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RateThisAppPrompt : RPopup
    {
        private Action<bool> callback;

        public RateThisAppPrompt(Action<bool> callback)
        {
            InitializeComponent();
            this.callback = callback;
        }
        
        /// <summary>
        /// The returned task comes from PopupManager.PushModalAsync.
        /// </summary>
        public static Task Show(Action<bool> callback)
        {
            return PopupManager.PushModalAsync(new RateThisAppPrompt(callback), true);
        }

        private void Button_OnClicked(object sender, EventArgs e)
        {
            Close(true);
            // A null callback is allowed; the popup still closes.
            callback?.Invoke(true);
        }

        private void IconFontImage_OnOnTapped(object sender, EventArgs e)
        {
            Close(true);
            callback?.Invoke(false);
        }
    }
}
