using System;
using System.Threading.Tasks;
using QuoteTest.Scripts.Utilities;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Tutorial
{
    /// <summary>
    /// Popup page for <see cref="TooltipComponent"/>.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TooltipPopup : PopupPage
    {
        
        /// <summary>
        /// Callback for when the tooltip disappears.
        /// </summary>
        private Action callbackOnClose;

        /// <summary>
        /// Creates a new instance of the <see cref="TooltipPopup"/>.
        /// </summary>
        public TooltipPopup()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Shows a tooltip using the anchor point to anchor it to other views.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="title">The title.</param>
        /// <param name="view">The anchored view.</param>
        /// <param name="tooltipPosition">The position of the tooltip.</param>
        /// <param name="hasArrow">Whether the tooltip has an arrow.</param>
        /// <param name="fontSize">The font size.</param>
        /// <param name="PropagateClick">Whether the parent is clickable while the tooltip is active.</param>
        /// <param name="CloseWhenBackgroundClicked">Whether the tooltip is closed when the parent is clicked.</param>
        /// <param name="callback">Callback for when the tooltop disappears.</param>
        /// <returns></returns>
        public static Task ShowTooltip(string message, string title, View view,
            TooltipPosition tooltipPosition,
            bool hasArrow = true, double fontSize = 14, bool PropagateClick = true,
            bool CloseWhenBackgroundClicked = true, Action callback = null)
        {
            return ShowTooltip(
                new TooltipData(view, tooltipPosition, message, title, hasArrow, fontSize),
                PropagateClick, CloseWhenBackgroundClicked, callback);
        }

        /// <summary>
        /// Guards the close callback so it runs once, even when a background tap and the later
        /// disappearance both try to run it.
        /// </summary>
        private bool callbackInvoked;
        
        protected override bool OnBackgroundClicked()
        {
            // The base call runs first so the popup library can start closing; this override
            // returns what the base returned.
            var result = base.OnBackgroundClicked();
            
            // The callback runs here only when background taps close the tooltip; otherwise a tap
            // leaves it open and the callback waits for OnDisappearing.
            if (this.CloseWhenBackgroundIsClicked)
            {
                this.InvokeCallback();
            }

            return result;
        }

        private void InvokeCallback()
        {
            if(callbackInvoked)
                return;
            
            // The flag is set before the callback runs, so a callback that closes or re-enters
            // this popup cannot run a second time.
            callbackInvoked = true;
            this.callbackOnClose?.Invoke();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Any way of closing ends here, so the callback runs even when the popup is removed by
            // code rather than by a tap.
            this.InvokeCallback();
        }
        
       /// <summary>
        /// Shows a tooltip.
        /// </summary>
        /// <param name="PropagateClick">Whether the parent is clickable while the tooltip is active.</param>
        /// <param name="CloseWhenBackgroundClicked">Whether the tooltip is closed when the parent is clicked.</param>
        /// <param name="callback">Callback for when the tooltop disappears.</param>
        /// <param name="tooltipData">The tooltip data.</param>
        /// <returns></returns>
        public static Task ShowTooltip(TooltipData tooltipData, 
            bool PropagateClick = true, bool CloseWhenBackgroundClicked = true, Action callback = null)
        {
            // The initializer sets the data, background flags and callback before the push, so
            // they are in place before the popup appears and any close can run the callback. The
            // true argument is passed to the popup manager's push.
            return Components.Popups.PopupManager.PushModalAsync(new TooltipPopup()
            {
                TooltipComponent =
                {
                    TooltipData = tooltipData
                },
                BackgroundInputTransparent = PropagateClick,
                CloseWhenBackgroundIsClicked = CloseWhenBackgroundClicked,
                callbackOnClose = callback
            }, true);
        }
    }
}
