/*
 * Shows an archetype's name in upper case with its icon, and on tap either opens an info popup or,
 * for the locked placeholder archetype, shows a tooltip saying it is hidden. Assigning
 * ArchetypeData refreshes the view at once, and OwnerUserId picks the tooltip wording.
 */
using System;
using QuoteTest.Components.Popups.Archetype;
using QuoteTest.Components.Tutorial;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Utilities.Archetypes;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Archetypes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArchetypeComponent : ContentView
    {
        /// <summary>
        /// Compared with the current user's id to choose the tooltip text; left unset it stays 0.
        /// </summary>
        public long OwnerUserId;
        public TooltipPosition TooltipPosition { get; set; } = TooltipPosition.Top;

        public ArchetypeComponent()
        {
            InitializeComponent();
        }

        private ArchetypeData archetype;

        /// <summary>
        /// Write-only; a null value is stored but leaves the label and icon as they were.
        /// </summary>
        public ArchetypeData ArchetypeData
        {
            set
            {
                archetype = value;
                UpdateView();
            }
        }

        private void UpdateView()
        {
            if (archetype == null)
            {
                return;
            }

            ArchetypeLabel.Text = archetype.Name.ToUpperInvariant();
            ArchetypeIcon.Source = ArchetypeUtil.GetArchetypeImageSource(archetype);
        }

        private async void OnTapped(object sender, EventArgs e)
        {
            // The tap animation plays even when no archetype is set.
            AnimationUtils.ButtonClickAnimation(this);

            if (archetype == null)
            {
                return;
            }

            // An archetype counts as locked when its name equals the configured Locked archetype's
            // name.
            if (!archetype.Name.Equals(AppMechanics.Instance.archetypeSettings.Locked.Name))
            {
                await ArchetypeInfoPopup.Show(archetype);
            }
            else
            {
                String content = null;
                if (OwnerUserId == UserModel.Instance.UserId)
                {
                    content = "Archetype is currently unknown. To reveal archetype, you have to unlock life chart.";
                }
                else
                {
                    content = "Archetype is currently unknown. To reveal archetype, user have to unlock life chart.";
                }
                // The tooltip is anchored to this view on the side given by TooltipPosition.
                await TooltipPopup.ShowTooltip(new TooltipData(this, TooltipPosition, content, "User Archetype", true, 14d), true, true, null);
            }
        }
    }
}
