/*
 * Shows an archetype as a tappable view with its name in upper case and its icon. Assigning
 * ArchetypeData stores the value and refreshes the label and icon at once. A tap plays a click
 * animation, then opens an info popup for the archetype or, if it is the locked placeholder, shows
 * a tooltip saying it is unknown, worded by whether OwnerUserId is the current user.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuoteTest.Components.Tutorial;

using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Messages;
using QuoteTest.Components.Popups;
using QuoteTest.Components.Popups.Archetype;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Components.Utilities;
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using QuoteTest.Scripts.Utilities.Archetypes;

namespace QuoteTest.Components.LifePrinciples
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LifeJourneyArchetype : ContentView
    {
        /// <summary>
        /// Compared with UserModel.Instance.UserId on a tap of the locked archetype to pick "you"
        /// or "user" wording.
        /// </summary>
        public long OwnerUserId = 0;
        public TooltipPosition TooltipPosition { get; set; } = TooltipPosition.Top;
        ArchetypeData archetype;

        public LifeJourneyArchetype()
        {
            InitializeComponent();
        }

        public ArchetypeData ArchetypeData
        {
            set
            {
                // There is no getter, so this field is the only place the current archetype is
                // kept.
                archetype = value;
                UpdateView();
            }
        }

        void UpdateView()
        {
            // A null assignment leaves the label and icon showing the previous archetype.
            if (archetype == null)
                return;

            ArchetypeLabel.Text = archetype.Name.ToUpperInvariant();
            ArchetypeIcon.Source = ArchetypeUtil.GetArchetypeImageSource(archetype);
        }

        async void OnTapped(object sender, EventArgs e)
        {
            QuoteTest.Components.Utilities.AnimationUtils.ButtonClickAnimation(this);

            // The locked case is found by name, so any archetype whose name equals the locked one
            // gets the tooltip.
            if (!archetype.Name.Equals(AppMechanics.Instance.archetypeSettings.Locked.Name))
            {
                await ArchetypeInfoPopup.Show(archetype);
            }
            else
            {
                string message = null;
                if (OwnerUserId == UserModel.Instance.UserId)
                {
                    message = "Archetype is currently unknown. To reveal archetype, you have to unlock life chart.";
                }
                else
                {
                    message = "Archetype is currently unknown. To reveal archetype, user have to unlock life chart.";
                }

                // The tooltip is anchored to this view on the side given by TooltipPosition.
                await TooltipPopup.ShowTooltip(new TooltipData(this, TooltipPosition, message, "User Archetype", true, 14), true, true, null);
            }
        }
    }
}
