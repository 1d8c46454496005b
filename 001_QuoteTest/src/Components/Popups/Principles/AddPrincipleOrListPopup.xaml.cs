/*
 * Modal popup that offers either adding one principle or creating a principle list, with list
 * creation gated by a feature check. Each button handler awaits its follow-up flow before closing
 * this popup.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Payments;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Principles
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddPrincipleOrListPopup
    {
        public AddPrincipleOrListPopup()
        {
            InitializeComponent();
        }
        
        private async void BtnAddPrinciple_OnClicked(object sender, EventArgs e)
        {
            // This popup closes only after the add-principle flow's task completes.
            await AddPrinciplePopup.AddPrincipleWithChoosingList(true, PrinciplesModel.Instance.AllMyPrincipleList, null);
            Close(false);
        }
        
        private async void BtnAddList_OnClicked(object sender, EventArgs e)
        {
            // When the check returns false, no list popup opens, but this popup still closes
            // below.
            if (await ProgressionUtil.CanUseFeature(FeatureId.MultiplePrincipleList, GoPremiumReason.CreatePrincipleList))
            {
                await AddPrincipleListPopup.Show();
            }
            
            Close(false);
        }

        public static Task Show()
        {
            // Each call pushes a new instance.
            return PopupManager.PushModalAsync(new AddPrincipleOrListPopup(), true);
        }
    }
}
