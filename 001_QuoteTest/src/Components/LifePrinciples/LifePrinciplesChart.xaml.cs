/*
 * Wraps a radar chart view with a ring of tappable text labels, a locked overlay and tap handling.
 * Setting Entries puts the view in its unlocked state and refreshes it, while SetLocked swaps in
 * placeholder entries and fills the overlay text from feature-unlock progress. Refresh redraws the
 * chart and then places one pooled label per entry on a circle around the chart holder's centre.
 * It reuses the XAML label and creates more labels on demand. Each tap handler opens the
 * create-principle popup while the lock overlay is visible; the label, entry and custom-gesture
 * handlers otherwise show the core value popup for the tapped entry's label text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using PanCardView;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Components.Popups.Principles.PrincipleGraph;
using QuoteTest.Components.Utilities.Charts;
using QuoteTest.Components.Utilities.GestureRegonizers;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Messages.AppMechanics;
using QuoteTest.Scripts.Utilities.Extensions;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Math = System.Math;

namespace QuoteTest.Components.LifePrinciples
{
    public partial class LifePrinciplesChart : ContentView
    {
        /// <summary>
        /// Passes straight through to the chart view; nothing is redrawn here, so call Refresh
        /// afterwards to see the change.
        /// </summary>
        public double MaxValueMultipler
        {
            get => radarChartView.MaxValueMultiplier;
            set => radarChartView.MaxValueMultiplier = value;
        }

        /// <summary>
        /// Slot i holds the label for entry i. Labels are added here and removed only in the
        /// finalizer. When the entry count shrinks, surplus labels keep their old text and
        /// position, because UpdateLabels only visits indices below the entry count.
        /// </summary>
        private List<Label> poolOfLables = new List<Label>();

        public LifePrinciplesChart()
        {
            this.InitializeComponent();

            // Seeds the pool so entry 0 uses the XAML label. That same label is also the template
            // for the size and font of every created label.
            poolOfLables.Add(this.originalLabel);
        }

        public bool EnabledChartTouchEvents
        {
            get { return radarChartView.EnableTouchEvents; }
            set { radarChartView.EnableTouchEvents = value; }
        }

        public List<ChartEntry> Entries
        {
            get { return radarChartView.Entries; }
            set
            {
                radarChartView.Entries = value;
                // Must run before Refresh, because UpdateLabels reads LockHolder.IsVisible to pick
                // label opacity and this call hides the overlay.
                SetUnlockedState();
                Refresh();
            }
        }

        public void SetUnlockedState()
        {
            IsVisible = true;
            LockHolder.IsVisible = false;
            radarChartView.Opacity = 1;
            radarChartView.IsEnabled = true;
            radarChartView.EnableTouchEvents = true;
            // Lets touches pass through the lock icon to the chart beneath while unlocked.
            LockIcon.InputTransparent = true;
        }

        public void SetLocked()
        {
            radarChartView.IsEnabled = false;
            radarChartView.EnableTouchEvents = false;
            radarChartView.Opacity = 0.04;
            // Assigned on the chart view directly rather than through Entries, whose setter would
            // call SetUnlockedState and undo the lock.
            radarChartView.Entries = UserInterestModel.ConvertToUserInterestChart(PrincipleUtil.GenerateLockedLifeChart());

            // There are two lock reasons: the level gate for the life chart is not yet passed, or
            // the gate is passed but too few principles exist.
            if (!ProgressionUtil.IsFeatureUnlocked(FeatureId.LifeChart))
            {
                FeatureUnlockInfo unlockInfo = AppMechanics.Instance.userLevelSettings.FindUnlockInfo(FeatureId.LifeChart);
                ActionUnlockLabel.Text = "Reach";
                ActionSubjectLabel.Text = " Level {0}".SwapPlaceholders(unlockInfo.Level);
            }
            else
            {
                int principlesCount = PrinciplesModel.Instance.NumberOfAllMyPrinciples;
                ActionUnlockLabel.Text = "Create";
                // For example, a minimum of 5 with 2 principles gives 3, shown as "3 more
                // Principles". Any difference of 1 or less, including 0 or negative, falls to the
                // singular text.
                var diffToDisplay = AppMechanics.Instance.lifeChartSettings.minPrinciplesForChart - principlesCount;
                if (diffToDisplay > 1)
                {
                    ActionSubjectLabel.Text = "\n{0} more Principles\n".SwapPlaceholders(diffToDisplay);
                }
                else
                {
                    ActionSubjectLabel.Text = "\n1 more Principle";
                }
            }
            // The overlay is shown before Refresh so the labels are drawn at the dimmed 0.1
            // opacity.
            LockHolder.IsVisible = true;

            Refresh();
        }

        public List<ChartEntry> UserInterests
        {
            get { return radarChartView.BaseEntries; }
            set
            {
                // Base entries are set without touching the locked state, unlike the Entries
                // setter.
                radarChartView.BaseEntries = value;
                Refresh();
            }
        }

        public void Refresh()
        {
            // The chart draws first, then the labels are positioned from the current entries.
            radarChartView.Draw();
            UpdateLabels();
        }

        private void UpdateLabels()
        {
            // With no entries, existing labels are left untouched.
            if (radarChartView.Entries.IsNullOrEmpty())
            {
                return;
            }

            var entries = radarChartView.Entries;

            // Splits the labels into a left-aligned first half and a right-aligned second half;
            // for example, 10 entries give half 5, so indices 0–4 use Start and 5–9 use End.
            int half = radarChartView.Entries.Count / 2;

            var center = new Point(chartHolder.WidthRequest / 2, chartHolder.HeightRequest / 2);
            var layoutBounds = AbsoluteLayout.GetLayoutBounds(radarChartView);

            // Radius is the smaller half-dimension of the holder plus 5, scaled by the chart's
            // layout-bounds width; for example, a 300x300 holder with width 0.8 gives (150+5)*0.8
            // = 124.
            double radius =
                (float) (Math.Min(chartHolder.WidthRequest / 2 + 5, chartHolder.HeightRequest / 2 + 5) * layoutBounds.Width);
            var fullAngle = 2 * Math.PI;
            var rangeAngle = (float) (fullAngle / entries.Count);
            // Starts three slices past the chart's start angle. With 12 entries each slice is π/6,
            // so the shift is π/2.
            var startAngle = radarChartView.StartAngle + 3 * rangeAngle;
            for (var i = 0; i < entries.Count; i++)
            {
                var entry = entries[i];
                var label = GetLabelForIndex(i);

                label.Text = entry.LabelText;
                if (radarChartView.IsPieRadar)
                {
                    label.TextColor = radarChartView.Entries[i].Color;
                }

                label.Opacity = LockHolder.IsVisible ? 0.1 : 1;
                AbsoluteLayout.SetLayoutFlags(label, AbsoluteLayoutFlags.None);
                // Since i is always below entries.Count, this equals i.
                int indexOfEntryFromCenter = ((i) % (entries.Count));
                // In pie mode the label moves back half a slice so it sits at the middle of its
                // wedge rather than on a spoke.
                double currentAngle = startAngle + rangeAngle * indexOfEntryFromCenter +
                                      (radarChartView.IsPieRadar ? -rangeAngle / 2 : 0);
                Point relativePoint = CalculateLabelPosition(center, currentAngle, radius);
                label.HorizontalTextAlignment = i < half ? TextAlignment.Start : TextAlignment.End;
                double yOffsetOfLabel = CalculateYOffset(startAngle, currentAngle, rangeAngle);
                double xOffsetOfLabel = CalculateXOffset(startAngle, currentAngle, rangeAngle, i, half);

                // Entries 2 and 8 are forced to be centred vertically on their point. Entry 2
                // starts 5 units to the right, and entry 8 moves 5 units further left.
                if (i == 2)
                {
                    yOffsetOfLabel = -originalLabel.HeightRequest / 2;
                    xOffsetOfLabel = 5;
                }

                if (i == 8)
                {
                    yOffsetOfLabel = -originalLabel.HeightRequest / 2;
                    xOffsetOfLabel += -5;
                }

                // In pie mode the first entry and the entry at half are centred horizontally over
                // their point.
                if (radarChartView.IsPieRadar && i == 0)
                {
                    label.HorizontalTextAlignment = TextAlignment.Center;
                    xOffsetOfLabel = -originalLabel.WidthRequest / 2;
                }

                if (radarChartView.IsPieRadar && i == half)
                {
                    label.HorizontalTextAlignment = TextAlignment.Center;
                    xOffsetOfLabel = -originalLabel.WidthRequest / 2;
                }

                // Flags are None, so these bounds are absolute units within the chart holder,
                // sized like the XAML label.
                AbsoluteLayout.SetLayoutBounds(label,
                    new Rectangle(relativePoint.X + xOffsetOfLabel,
                        relativePoint.Y + yOffsetOfLabel, originalLabel.WidthRequest, originalLabel.HeightRequest));
            }
        }

        private Point CalculateLabelPosition(Point center, double angle, double radius)
        {
            // Polar to Cartesian around the centre; with screen Y growing downwards, increasing
            // angles go clockwise.
            return new Point(center.X + Math.Cos(angle) * radius, center.Y + Math.Sin(angle) * radius);
        }

        /// <summary>
        /// Chooses the vertical shift from the band the angle falls in. Within two slices either
        /// side of the start, the label sits fully above its point. From four to eight slices past
        /// the start, it sits below. Anywhere else, it is centred. With 12 entries of 30°, these
        /// bands are S-60..S+60 and S+120..S+240.
        /// </summary>
        private double CalculateYOffset(double startAngle, double angle, double rangeAngle)
        {
            var angleInDegree = radToDeg(angle);
            var startAngleInDegree = radToDeg(startAngle);
            var rangeAngleInDegree = radToDeg(rangeAngle);

            // From -45 to 45 degres is [-2 * rangeAngleInDegree, 2 * rangeAngleInDegree)
            if (angleInDegree >= startAngleInDegree - (2 * rangeAngleInDegree) &&
                angleInDegree < startAngleInDegree + 2 * rangeAngleInDegree)
            {
                return -originalLabel.HeightRequest;
            }

            if (angleInDegree >= RoundDegres(startAngleInDegree + 4 * rangeAngleInDegree) &&
                angleInDegree < RoundDegres(startAngleInDegree + 8 * rangeAngleInDegree))
            {
                return 0;
            }

            return -originalLabel.HeightRequest / 2;
        }

        private double CalculateXOffset(double startAngle, double angle, double rangeAngle, int index, int middleIndex)
        {
            var angleInDegree = radToDeg(angle);
            var startAngleInDegree = radToDeg(startAngle);
            var rangeAngleInDegree = radToDeg(rangeAngle);
            // Right-half labels are shifted left by their full width, so their right-aligned text
            // ends at the point.
            var offset = index < middleIndex ? 0 : -originalLabel.WidthRequest;

            // From -45 to 45 degres is [-2 * rangeAngleInDegree, 2 * rangeAngleInDegree)
            if (angleInDegree >= startAngleInDegree - (2 * rangeAngleInDegree) &&
                angleInDegree < startAngleInDegree + 2 * rangeAngleInDegree)
            {
                // Labels in the top and bottom bands keep only the half-based shift.
                offset += 0;
            }
            else if (angleInDegree >= RoundDegres(startAngleInDegree + 4 * rangeAngleInDegree) &&
                     angleInDegree < RoundDegres(startAngleInDegree + 8 * rangeAngleInDegree))
            {
                offset += 0;
            }
            else
            {
                // Side labels get a further 5-unit gap away from the chart.
                offset += index < middleIndex ? 5 : -5;
            }

            return offset;
        }

        /// <summary>
        /// Stupid precision!
        /// </summary>
        private double RoundDegres(double value)
        {
            // Reduces the value into (-360, 360); a negative input stays negative because C# %
            // keeps the sign of the dividend.
            return value % 360;
        }

        private double radToDeg(double angleInRad)
        {
            // Converts to degrees and reduces modulo 360; for example, π gives 180 and 3π gives
            // 180.
            return 57.29577951308232 * (angleInRad) % 360; // degree == rad * (180 / Pi)
        }

        private bool IsInRange(double angle, double minRange, double maxRange)
        {
            return true;
        }

        protected override void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (string.IsNullOrEmpty(propertyName))
            {
                return;
            }

            // Mirrors size requests onto chartHolder, whose WidthRequest and HeightRequest
            // UpdateLabels uses for the centre and radius. No Refresh is triggered here.
            if (propertyName == nameof(WidthRequest))
            {
                chartHolder.WidthRequest = WidthRequest;
            }
            else if (propertyName == nameof(HeightRequest))
            {
                chartHolder.HeightRequest = HeightRequest;
            }
        }

        private Label GetLabelForIndex(int index)
        {
            // Update of label is needed
            if (index >= 0 && index < poolOfLables.Count)
            {
                return poolOfLables[index];
            }
            // We need to create it ourselves
            else
            {
                var label = new Label()
                {
                    FontAttributes = originalLabel.FontAttributes,
                    HorizontalTextAlignment = originalLabel.HorizontalTextAlignment,
                    VerticalTextAlignment = originalLabel.VerticalTextAlignment,
                    FontSize = originalLabel.FontSize,
                    FontFamily = originalLabel.FontFamily,
                    BackgroundColor = originalLabel.BackgroundColor
                };
                label.SetDynamicResource(Label.TextColorProperty, "ReflectDarkColor");
                label.TextColor = originalLabel.TextColor;

                // Each created label is added to the pool, gets its own tap recognizer and is
                // placed in the chart holder before it is returned.
                poolOfLables.Add(label);

                TapGestureRecognizer tapGestureRecogniser = new TapGestureRecognizer();
                tapGestureRecogniser.Tapped += OnCoreValueClicked;

                label.GestureRecognizers.Add(tapGestureRecogniser);

                chartHolder.Children.Add(label);

                return label;
            }
        }

        ~LifePrinciplesChart()
        {
            // Detaches OnCoreValueClicked from every tap recognizer on the pooled labels, then
            // drops the pool.
            for (int i = 0; i < poolOfLables.Count; i++)
            {
                var label = poolOfLables[i];

                if (label?.GestureRecognizers == null)
                {
                    continue;
                }

                for (int j = 0; j < label.GestureRecognizers.Count; j++)
                {
                    if (label.GestureRecognizers[j] is TapGestureRecognizer tapGestureRecognizer)
                    {
                        tapGestureRecognizer.Tapped -= OnCoreValueClicked;
                    }
                }
            }

            poolOfLables.Clear();
            poolOfLables = null;
        }

        private async void OnCoreValueClicked(object sender, EventArgs e)
        {
            if (LockHolder.IsVisible)
            {
                await AddPrinciplePopup.ShowForCreate(PrinciplesModel.Instance.LifePrinciples);

                return;
            }

            // The label text is the entry's LabelText, as set in UpdateLabels.
            await CoreValuePopup.Show((sender as Label).Text);
        }
        
        
        
        private async void OnChartEntryClicked(object sender, ClickedChartEntryArgs e)
        {
            if (LockHolder.IsVisible)
            {
                await AddPrinciplePopup.ShowForCreate(PrinciplesModel.Instance.LifePrinciples);

                return;
            }
            
            // Taps that resolve to no entry do nothing.
            if (e?.ChartEntry != null)
            {
                await CoreValuePopup.Show(e.ChartEntry.LabelText);
            }
        }
        
        private async void CustomTapGestureRecognizer_Tapped(object sender, CustomTapEventArgs e)
        {
            if (LockHolder.IsVisible)
            {
                await AddPrinciplePopup.ShowForCreate(PrinciplesModel.Instance.LifePrinciples);

                return;
            }
            
            // Converts view units to canvas pixels; for example, a canvas 600 wide on a view 300
            // wide gives scale 2, so a tap at x 40 becomes 80.
            var scaleToReal = radarChartView.CanvasSize.Width / radarChartView.Width;
            var scaleToTargetTouch = radarChartView.CanvasSize.Height / radarChartView.Height;

            var x = e.Point.X;
            var y = e.Point.Y;

            // On Android, it gets the whole screen size
            if (Device.RuntimePlatform == "Android")
            {
                // Subtracting the view's position turns the point into view-relative coordinates
                // before scaling.
                x -= radarChartView.X;
                y -= radarChartView.Y;
            }

            x *= scaleToReal;
            y *= scaleToTargetTouch;

            // Points left of or above the chart are ignored.
            if (x < 0 || y < 0)
            {
                return;
            }

            var clickedEntry = radarChartView.ClickedOnChartEntry(x, y);

            if (clickedEntry != null)
            {
                await CoreValuePopup.Show(clickedEntry.LabelText);
            }
        }

        private async void IconFontImage_OnOnTapped(object sender, EventArgs e)
        {
            // The icon only acts while the chart is locked.
            if (LockHolder.IsVisible)
            {
                await AddPrinciplePopup.ShowForCreate(PrinciplesModel.Instance.LifePrinciples);
            }
        }
    }
}
