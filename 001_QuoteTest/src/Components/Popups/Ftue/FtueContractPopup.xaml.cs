/*
 * Shows a modal popup that reveals the MainHolder children one at a time, then runs the supplied
 * callback from OnClose. Show pushes it through PopupManager, and the constructor starts the
 * reveal sequence.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Components.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Ftue
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FtueContractPopup : RPopup
    {
        private Action callback;
        
        public FtueContractPopup(Action callback)
        {
            InitializeComponent();
            this.callback = callback;
            // Not awaited, so the constructor returns at the first await and the reveal continues
            // while the popup is on screen.
            ShowFlow();
        }

        private async Task ShowFlow()
        {
            for (int i = 0; i < MainHolder.Children.Count; i++)
            {
                // Every child is hidden first so none appears before its turn.
                MainHolder.Children[i].Opacity = 0;
            }

            await Task.Delay(300);
            for (int i = 0; i < MainHolder.Children.Count; i++)
            {
                await MainHolder.Children[i].FadeTo(1, 250);
                // Each child starts fading 2050 ms after the previous one, so with three children
                // the third starts at 300 + 2 × 2050 = 4400 ms.
                await Task.Delay(1800);
            }
        }

        public static Task Show(Action callback)
        {
            return PopupManager.PushModalAsync(new FtueContractPopup(callback), true);
        }

        public override void OnClose()
        {
            base.OnClose();
            // The callback may be null.
            callback?.Invoke();
        }

        private void Button_OnClicked(object sender, EventArgs e)
        {
            Close(true);
        }
    }
}
