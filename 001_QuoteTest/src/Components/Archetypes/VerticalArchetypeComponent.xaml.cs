/*
 * Shows one archetype as an upper-cased name label and an icon. Assigning ArchetypeData stores the
 * value and at once refreshes both controls, so InitializeComponent must already have created
 * them.
 */
using System;

using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Utilities.Archetypes;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Archetypes
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class VerticalArchetypeComponent : ContentView
    {
        private ArchetypeData archetype = null;

        public VerticalArchetypeComponent()
        {
            InitializeComponent();
        }

        public ArchetypeData ArchetypeData
        {
            set
            {
                archetype = value;
                UpdateView();
            }
            get
            {
                return archetype;
            }
        }

        private void UpdateView()
        {
            // A null archetype returns early, so the previous label and icon stay on screen rather
            // than being cleared.
            if (archetype == null)
            {
                return;
            }

            // Invariant upper-casing gives the same text whatever the device culture.
            ArchetypeLabel.Text = archetype.Name.ToUpperInvariant();
            ArchetypeIcon.Source = ArchetypeUtil.GetArchetypeImageSource(archetype);
        }
    }
}
