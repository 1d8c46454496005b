/*
 * A modal popup that hosts a carousel of steps bound to one shared FtueData object. When the
 * carousel finishes, it creates a habit from the chosen principle and habit message, sends an
 * analytics event and closes. Layout scales its content from a fixed design width, and on iOS it
 * stays inside the safe area.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using QuoteTest.Components.Ftue;
using QuoteTest.Components.Ftue.Habits;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;

namespace QuoteTest.Components.Popups.Ftue
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CompleteFtuePopup : Utilities.RPopup
    {
        private global::QuoteTest.Components.Ftue.FtueData ftueData;

        public CompleteFtuePopup()
        {
            this.InitializeComponent();

            // The carousel binds to this object, and the finish handler reads it later, so both
            // see the same Principle and HabitMsg.
            ftueData = new FtueData();
            CarouselStepsHolder.BindingContext = ftueData;
            CarouselStepsHolder.Initialize();
        }

        public static Task Show()
        {
            return PopupManager.PushModalAsync(new CompleteFtuePopup(), true);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Children are laid out at the design width with height divided by scale, then
            // MainHolder is scaled back up; for example, scale 1.5 and height 900 gives a layout
            // height of 600.
            double scale = Scripts.Utilities.ViewUtility.CalculateScaleForWidth(width);

            if (Device.RuntimePlatform == "iOS")
            {
                var insets = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>());
                // Moves the origin below the top inset and removes both insets from the height.
                y += insets.Top;
                height = height - insets.Bottom - insets.Top;
            }

            base.LayoutChildren(x, y, Scripts.Utilities.ViewUtility.MadeForWidth, height / scale);
            MainHolder.Scale = scale;
        }

        private async void CarouselStepsHolder_OnOnFinished(object sender, EventArgs e)
        {
            // Disables the page while the habit is being created so the user can't interact with
            // it again before it closes.
            IsEnabled = false;
            // If either value is missing, no habit is created and the popup just closes.
            if (ftueData.Principle != null && ftueData.HabitMsg != null)
            {
                await HabitModel.Instance.CreateHabit(PrinciplesModel.Instance.LifePrinciples, ftueData.Principle, ftueData.HabitMsg);
                Dictionary<string, object> habit = new Dictionary<string, object> {{"habitName", ftueData.HabitMsg.name}};
                AnalyticsTracker.SendEvent("SecondHabitCreated", habit);
            }

            Close(true);
        }
        
        public override bool CloseOnBackButtonPressed()
        {
            // The back button never closes this popup.
            return false;
        }
    }
}
