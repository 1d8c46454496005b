/*
 * Modal popup that closes itself when its close button is clicked and then runs the callback it
 * was built with. Show builds the popup and pushes it through PopupManager.
 */
using QuoteTest.Components.Popups;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Utilities;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Pages;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WhyAmIDoingThisPopup : RPopup
    {
        Action callback;
        public WhyAmIDoingThisPopup(Action callback)
        {
            InitializeComponent();
            this.callback = callback;
        }

        public static Task Show(Action callback)
        {
            return PopupManager.PushModalAsync(new WhyAmIDoingThisPopup(callback), true);
        }

        /// <summary>
        /// Closes the popup first, then runs the callback; a null callback is skipped.
        /// </summary>
        void BtnClose_Clicked(object sender, EventArgs e)
        {
            Close(true);
            callback?.Invoke();
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);

            // Children are laid out at the fixed ViewUtility.MadeForWidth instead of the real
            // width. MainContent is then scaled by the factor computed from the real width.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);

            MainContent.Scale = scale;
        }
    }
}
