/*
 * Back button for popups: a tap is logged for analytics, then Close finds the hosting popup, lets
 * an RPopup refuse, animates the button and removes the page.
 */
using Rg.Plugins.Popup.Pages;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Utilities.Analytics;
using QuoteTest.Components.Utilities;

namespace QuoteTest.Components.Popups.Elements
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupBackButton : ContentView
    {
        /// <summary>
        /// Toggles only the BackLabel element's visibility.
        /// </summary>
        public bool BackLabelVisible { get { return this.BackLabel.IsVisible; } set { this.BackLabel.IsVisible = value; } }

        public PopupBackButton()
        {
            InitializeComponent();
        }

        void BtnBackClicked(object sender, EventArgs e)
        {
            UserInteractionAnalyticTracking.TrackInteraction(UserInteractionAnalyticTracking.Type.Tap, UserInteractionAnalyticTracking.InteractiveElement.BackButton);
            Close(sender);
        }

        public void Close(object sender) //-- this method could be reused by buttons that need to close the popup
        {
            PopupPage popUp = null;

            // Walks up the parent chain so the popup hosting this button closes, not just
            // whichever is on top.
            for (Element ctrl = this.Parent; ctrl != null; ctrl = ctrl.Parent)
            {
                if (ctrl is PopupPage _popup)
                {
                    popUp = _popup;
                    break;
                }
            }

            // Fallback for when the button sits outside any PopupPage.
            if (popUp == null) popUp = PopupManager.TopPopup;

            if (popUp is RPopup rPopup)
            {
                // A false result cancels the close before the animation plays.
                if (!rPopup.CloseOnBackButtonPressed())
                    return;
            }

            AnimationUtils.ButtonClickAnimation(sender as View);

            PopupManager.RemovePageAsync(popUp, true);
        }


    }
}
