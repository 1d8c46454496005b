/*
 * Displays one principle list in a hall-of-fame view: when the binding context becomes a
 * PrincipleListWrapper, the property setter refreshes the image, title, count or unlock label,
 * opacity and row padding. Tapping plays a click animation and passes the list to
 * HallOfFameUtil.TryToOpenList.
 */
using System;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using QuoteTest.Scripts.Models.Principles;

using Math = System.Math;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;
using FFImageLoading.Forms;

namespace QuoteTest.Components.Popups.HallOfFame.Renderers
{
    public partial class HallOfFameRenderer : ContentView
    {
        PrincipleListWrapper principleList;

        public Thickness OddPadding { get; set; }
        public Thickness EvenPadding { get; set; } = new Thickness(0);
        public double LockedOpacity { get; set; } = 0.8;

        public HallOfFameRenderer()
        {
            InitializeComponent();
        }

		public PrincipleListWrapper PrincipleList {
            get { return principleList; }
            set {
                principleList = value;

                // A null value is stored but the labels keep showing the previous list.
                if(principleList != null) {
                    UpdateView();
                }
            }
        }

        void UpdateView() {
            ListImage.Source = principleList.ImageSource;
            ListName.Text = principleList.Title;

            if (principleList.IsUnlocked) {
                // Takes the larger of the two counts, so 12 shallow and 0 loaded principles still
                // shows "12 Principles".
                int principlesCount = Math.Max(principleList.NumberOfPrinciplesShallowInfo, principleList.Principles.Count);
                PrinciplesCountLabel.Text = principlesCount.ToString() + " Principles";
                Opacity = 1;
            } else {
                PrinciplesCountLabel.Text = "Unlocks on Level {0}".SwapPlaceholders(principleList.UnlockLevel);
                Opacity = LockedOpacity;
            }

            int index = this.FindIndexInCollection();

            // A negative index leaves Padding unchanged; otherwise index 0 gets EvenPadding and
            // index 1 gets OddPadding.
            if(index >= 0) {
                bool isEven = index % 2 == 0;
                Padding = isEven ? EvenPadding : OddPadding;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Any other context type yields null through the as cast.
            PrincipleList = BindingContext as PrincipleListWrapper;
        }

        void OnTap(object sender, EventArgs e)
        {
            AnimationUtils.ButtonClickAnimation(this);
            HallOfFameUtil.TryToOpenList(principleList);
        }
    }
}
