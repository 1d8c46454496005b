/*
 * Shows a yes/no question in a modal popup and reports the answer through a callback. Show pushes
 * a new instance through PopupManager, and each button closes the popup and then passes its answer
 * to the stored callback.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Scripts.Utilities;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace QuoteTest.Components.Ftue.Habits.Popups
{
    public partial class CreateHabitPromptFtuePopup
    {
        private Action<bool> callback;

        public CreateHabitPromptFtuePopup(Action<bool> callback)
        {
            InitializeComponent();
            
            this.callback = callback;
        }

        private void BtnYes_Clicked(object sender, EventArgs e)
        {
            Close(true);
            // A null callback is skipped, so the popup just closes.
            callback?.Invoke(true);
        }

        private void BtnNo_Clicked(object sender, EventArgs e)
        {
            Close(true);
            callback?.Invoke(false);
        }
        
        public static Task Show(Action<bool> callback)
        {
            return Components.Popups.PopupManager.PushModalAsync(new CreateHabitPromptFtuePopup(callback), true);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            double scale = ViewUtility.CalculateScaleForWidth(width);
            
            // Children are laid out at the fixed design width, then MainContent is scaled by the
            // factor computed from the real width.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            MainContent.Scale = scale;
        }
    }
}
