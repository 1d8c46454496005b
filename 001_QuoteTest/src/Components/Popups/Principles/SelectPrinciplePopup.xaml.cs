/*
 * Shows a modal popup listing all principles from the shared principles model. Tapping one, or
 * creating a new one through the add-principle popup, passes that wrapper to the caller's callback
 * and closes the popup. Layout scales content from a fixed design width.
 */
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using Rg.Plugins.Popup;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace QuoteTest.Components.Popups.Principles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectPrinciplePopup : RPopup
    {
        Action<PrincipleWrapper> callback;
        public SelectPrinciplePopup(Action<PrincipleWrapper> callback)
        {
            InitializeComponent();
            PrincipleList.ItemsSource = PrinciplesModel.Instance.GetAllPrinciples();
            this.callback = callback;
        }

        public static Task Show(Action<PrincipleWrapper> callback)
        {
            return PopupManager.PushModalAsync(new SelectPrinciplePopup(callback), true);
        }

        async void OnCreateNewPrincipleClicked(object sender, EventArgs e)
        {
            await AddPrinciplePopup.AddPrincipleWithChoosingList(true, PrinciplesModel.Instance.AllMyPrincipleList, OnCreatedPrinciple);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                height -= On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets().Bottom;
            }
            // The base layout uses the design width and the height divided by the scale, then the
            // holder is scaled, so the scaled content fills the real height.
            double scale = ViewUtility.CalculateScaleForWidth(width);
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);
            MainHolder.Scale = scale;
        }

        void OnCreatedPrinciple(PrincipleWrapper principleWrapper)
        {
            callback?.Invoke(principleWrapper);
            Close(true);
        }

        void OnSelectedPrinciple(object sender, EventArgs e)
        {
            var view = sender as View;
            if (view != null)
            {
                // If the tapped view's binding context is not a PrincipleWrapper, the callback
                // receives null.
                callback?.Invoke(view.BindingContext as PrincipleWrapper);
            }
            // The popup closes even when sender is not a View and no callback runs.
            Close(true);
        }
    }
}
