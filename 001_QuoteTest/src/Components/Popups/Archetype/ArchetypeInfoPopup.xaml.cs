/*
 * Shows a modal popup that describes one archetype. The constructor loads the XAML, keeps the
 * data, then fills the archetype view, the description and one core-value renderer per master core
 * value. Children are laid out at a fixed design width, and the main holder is then scaled to the
 * real width.
 */
using System;
using System.Threading.Tasks;
using QuoteTest.Components.Popups.Archetype.Renderers;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Utilities;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Archetype
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArchetypeInfoPopup : RPopup
    {
        private ArchetypeData archetypeData;

        public ArchetypeInfoPopup(ArchetypeData archetypeData)
        {
            InitializeComponent();
            this.archetypeData = archetypeData;

            // This must follow InitializeComponent because it writes to controls declared in the
            // XAML.
            UpdateView();
        }

        private void UpdateView()
        {
            ArchetypeComponent.ArchetypeData = archetypeData;
            ArchetypeDescription.Text        = archetypeData.Description;
            InitCoreValues();
        }

        private void InitCoreValues()
        {
            // Each call appends one renderer per core value, and an empty list adds none.
            for (int i = 0; i < archetypeData.MasterCoreValues.Count; i++)
            {
                var cv = new ArchetypeCoreValueRenderer();
                cv.BindingContext = archetypeData.MasterCoreValues[i];
                CoreValueHolder.Children.Add(cv);
            }
        }

        public static Task Show(ArchetypeData archetypeData)
        {
            return PopupManager.PushModalAsync(new ArchetypeInfoPopup(archetypeData), true);
        }
        
        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var scale = ViewUtility.CalculateScaleForWidth(width);
            // The layout uses the design width instead of the real width, and the Scale set below
            // makes MainHolder fit.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height);
            
            MainHolder.Scale = scale;
        }

        private async void BtnClose_Clicked(object sender, EventArgs e)
        {
            // This removes this popup instance with animation.
            await PopupManager.RemovePageAsync(this, true);
        }
    }
}
