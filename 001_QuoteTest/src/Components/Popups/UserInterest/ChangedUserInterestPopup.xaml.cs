/*
 * Shows a modal popup that draws a radar chart of the user's interests and then shows the names of
 * the changed interests one by one before closing itself. Show builds the popup and pushes it
 * through PopupManager, and the constructor sets up the chart. When the popup starts,
 * StartAnimationFlow calls UpdateLabel for each shown interest and then removes the page.
 * LayoutChildren lays the content out at a fixed design width and scales the holder to fit.
 */
using Rg.Plugins.Popup.Pages;
using System.Threading.Tasks;
using QuoteTest.Components.Utilities.Charts;
using static QuoteTest.Scripts.Messages.UserInterestDefinition;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;

namespace QuoteTest.Components.Popups.UserInterest
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using Rg.Plugins.Popup.Pages;
    using static global::QuoteTest.Scripts.Messages.UserInterestDefinition;
    using global::QuoteTest.Scripts.Models;
    using global::QuoteTest.Scripts.Models.Principles;
    using global::QuoteTest.Scripts.Utilities;
    using global::QuoteTest.Components.Utilities;
    using global::QuoteTest.Components.Utilities.Charts;
    using Xamarin.Forms;

    public partial class ChangedUserInterestPopup : Components.Utilities.RPopup
    {
        private UserInterestMsg previous;
        private UserInterestMsg current;
        private UserInterestMsg diff;

        public ChangedUserInterestPopup(UserInterestMsg previous, UserInterestMsg current, UserInterestMsg diff)
        {
            this.InitializeComponent();

            this.previous = previous;
            this.current = current;
            this.diff = diff;

            this.radarChartView.NumberOfCircles = 3;
            this.radarChartView.BorderLineSize = 5;
            this.radarChartView.IsPieRadar = true;
            this.radarChartView.DrawPolygonInstadInnerCircles = false;
            this.radarChartView.DrawCirclePointsOnMaxRadius = false;
            this.radarChartView.MinValue = 0;
            this.radarChartView.MaxValue = 10;
            this.radarChartView.DrawRadiusLines = false;

            this.radarChartView.SetDynamicResource(RadarChartView.ValueBorderColorProperty, "ReflectQuadroColor");

            // If the life chart is unlocked, the entries come from the life principles passed
            // through the user-interest model. Otherwise the chart shows the locked chart from
            // PrincipleUtil.
            if (PrincipleUtil.IsLifeChartUnlocked())
            {
                var values = PrincipleUtil.GetChartEntriesFromList(PrinciplesModel.Instance.LifePrinciples);
                values = UserInterestModel.Instance.CreateUserInterestChart(values);
                this.radarChartView.Entries = values;
            }
            else
            {
                this.radarChartView.Entries = PrincipleUtil.GenerateLockedLifeChart();
            }

            // Draw runs after Entries is set, so the chart renders with those entries.
            this.radarChartView.Draw();
        }

        public static Task Show(UserInterestMsg previous, UserInterestMsg current, UserInterestMsg diff)
        {
            return PopupManager.PushModalAsync(new ChangedUserInterestPopup(previous, current, diff), true);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            // Children are laid out at MadeForWidth with the height divided by scale. Scaling
            // MainHolder by the same factor then brings the content back to the real width and
            // height.
            var scale = ViewUtility.CalculateScaleForWidth(width);

            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / scale);

            this.MainHolder.Scale = scale;
        }

        protected override void OnStart()
        {
            base.OnStart();

            this.StartAnimationFlow();
        }

        private async void StartAnimationFlow()
        {
            // At most three interests get a label. With 5 interests, max is 3 and hasAndOther is
            // true, so all three labels fade and "and other..." stays last. With 2 interests, only
            // the first fades.
            var max = Math.Min(3, diff.interests.Count);
            var i = 0;

            int delay = 800;
            
            var hasAndOther = diff.interests.Count > max;
            
            foreach (var interest in diff.interests)
            {
                if (i >= max) break;

                await this.UpdateLabel(interest.masterCoreValue, delay, hasAndOther || i < max - 1);

                i++;
                
                // Only the first label waits 800 ms; each later one waits 400 ms.
                delay = 400;
            }

            if(hasAndOther)
                await this.UpdateLabel("and other...", delay,  false);
            
            // The last label stays visible for one second before the popup removes itself.
            await Task.Delay(1000);
            await PopupManager.RemovePageAsync(this, true);
        }

        private async Task UpdateLabel(string labelText, int startDelay, bool shouldFade)
        {
            // Position and opacity are reset so a label faded by the previous call shows again.
            // The 30-unit slide and the fade run together over 400 ms.
            this.CoreValueLabel.Text = labelText;
            this.CoreValueLabel.TranslationY = 0;
            this.CoreValueLabel.Opacity = 1;

            await Task.Delay(startDelay);
            
            if (shouldFade)
            {
                var slideUp = this.CoreValueLabel.TranslateTo(0, -30, 400);
                var hide = this.CoreValueLabel.FadeTo(0, 400);

                await Task.WhenAll(slideUp, hide);
            }
        }
    }
}
