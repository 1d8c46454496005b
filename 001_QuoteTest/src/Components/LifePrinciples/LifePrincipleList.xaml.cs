/*
 * Shows one list of principles, with an optional chart above it and a placeholder when the list is
 * empty. Assigning PrincipleListWrapper moves the CollectionChanged subscription to the new
 * wrapper's Principles and rebuilds the chart, list and placeholder. Later collection changes
 * either animate or rebuild the chart and re-check the placeholder. Events from the shared
 * PrinciplesModel instance refresh the rows or scroll to the top, and Unsubscribe detaches every
 * handler. Scroll events from the inner list are passed on through OnScrolled.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

using QuoteTest.Components.Utilities.Charts;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Scripts.Models;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Extensions;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.LifePrinciples {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LifePrincipleList : ContentView {
        /// <summary>
        /// The wrapper whose Principles collection this view is subscribed to; the setter and
        /// Unsubscribe keep that subscription on one wrapper at a time.
        /// </summary>
        private PrincipleListWrapper lifePrinciples;

        /// <summary>
        /// Raised with the inner list's scroll arguments, so a containing page can react to
        /// scrolling.
        /// </summary>
        public event EventHandler<ItemsViewScrolledEventArgs> OnScrolled;

        public PrincipleListWrapper PrincipleListWrapper {
            get { 
                return lifePrinciples; 
            }

            set {
                // Detaches from the previous wrapper first, so its later changes no longer redraw
                // this view.
                if (lifePrinciples != null) {
                    lifePrinciples.Principles.CollectionChanged -= Principles_CollectionChanged;
                }

                lifePrinciples = value;
                lifePrinciples.Principles.CollectionChanged += Principles_CollectionChanged;
                UpdateView();
            }
        }

        public bool MoreOptionsButtonVisible {
            get {
                return MoreOptionsButton.IsVisible;
            }

            set {
                MoreOptionsButton.IsVisible = value;
            }
        }

        public LifePrincipleList() {
            InitializeComponent();

            // On tablets the grid shows two columns instead of the layout's default.
            if(Device.Idiom == TargetIdiom.Tablet) {
                GridLayout.Span = 2;
            }
            // These subscriptions are to the shared model instance. They are removed when the
            // holding popup closes, and in the finalizer.
            PrinciplesModel.Instance.PrincipleReflected += PrincipleReflected;
            PrinciplesModel.Instance.PrincipleAdded += PrincipleAdded;
        }

        void Principles_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            // Lists the user doesn't own, or an unlocked chart, get an animated transition;
            // otherwise the chart is rebuilt through UpdateChart.
            if(!lifePrinciples.IsMine() || PrincipleUtil.IsLifeChartUnlocked())
                AnimateChartUpdate();
            else
                UpdateChart();

            UpdateEmptyPlaceHolder();
        }

        private void AnimateChartUpdate() {
            var newValues = CoreValueUtils.GenerateEntryForLifePrinciples(lifePrinciples);

            // The first set of entries is assigned directly, because there are no old values to
            // animate from.
            if(lifeChart.Entries == null) {
                lifeChart.Entries = newValues;
                return;
            }

            if(!lifePrinciples.IsMine() || PrincipleUtil.IsLifeChartUnlocked())
                lifeChart.SetUnlockedState();

            // Old and new values are matched by label, so labels must be unique and every current
            // label must appear in the new entries.
            var dictionaryValuesNew = new Dictionary<string, double>();
            var dictionaryValuesOld = new Dictionary<string, double>();

            lifeChart.Entries.ForEach(c => dictionaryValuesOld.Add(c.LabelText, c.Value));
            newValues.ForEach(c => dictionaryValuesNew.Add(c.LabelText, c.Value));

            // For each animation step d from 0 to 1, every entry moves from its old value toward
            // its new one: old 4 and new 8 give 6 at d = 0.5.
            Animation animation = new Animation(d => {
                for(int i = 0; i < lifeChart.Entries.Count; i++) {
                    var chartEntry = lifeChart.Entries[i];
                    double oldValue = dictionaryValuesOld[chartEntry.LabelText];
                    double newValue = dictionaryValuesNew[chartEntry.LabelText];
                    double difference = (newValue - oldValue) * d;
                    chartEntry.Value = oldValue + difference;
                }

                lifeChart.Refresh();
            }, 0, 1, Easing.SinInOut);

            // Runs for 1400 ms with a 16 ms step; the name "LifeChartUpdate" identifies this
            // animation on lifeChart.
            animation.Commit(lifeChart, "LifeChartUpdate", 16, 1400);
        }

        private void UpdateView() {
            UpdateChart();
            UpdateList();
            UpdateEmptyPlaceHolder();
        }

        private void UpdateEmptyPlaceHolder() {
            // The placeholder appears only for the user's own list when it has no principles.
            bool isEmpty = lifePrinciples.Principles.Count == 0 && lifePrinciples.IsMine();
            EmptyListHolder.IsVisible = isEmpty;
            // When a chart is present, the top margin equals the chart's height, which places the
            // placeholder below it.
            if(isEmpty && lifePrinciples.HasLifeChart)
                EmptyListHolder.Margin = new Thickness(0, lifeChart.Height, 0, 0);
            else
                EmptyListHolder.Margin = new Thickness(0);
        }

        private void InitializeChartPie() {
            // Configures the radar view as a pie radar with four rings on a fixed 0 to 10 scale,
            // without radius lines or outer points.
            lifeChart.originalLabel.SetDynamicResource(Label.TextColorProperty, "ReflectPrimaryColor");
            lifeChart.radarChartView.NumberOfCircles = 4;
            lifeChart.radarChartView.IsPieRadar = true;
            lifeChart.radarChartView.DrawPolygonInstadInnerCircles = false;
            lifeChart.radarChartView.DrawCirclePointsOnMaxRadius = false;
            lifeChart.radarChartView.MinValue = 0;
            lifeChart.radarChartView.MaxValue = 10;
            lifeChart.radarChartView.DrawRadiusLines = false;
            lifeChart.radarChartView.SetDynamicResource(RadarChartView.ValueBorderColorProperty, "ReflectQuadroColor");
        }

        private void UpdateChart() {
            // The chart is shown only for a wrapper that has a life chart and is not the user's
            // own. A height request of -1 lets the holder size to its content, and 0 collapses it.
            if(lifePrinciples.HasLifeChart && !lifePrinciples.IsMine()) {
                LifeChartHolder.HeightRequest = -1;
                if(!lifePrinciples.IsMine() || PrincipleUtil.IsLifeChartUnlocked()) {
                    var list = PrincipleUtil.GetChartEntriesFromList(lifePrinciples);

                    InitializeChartPie();

                    lifeChart.Entries = UserInterestModel.ConvertToUserInterestChart(list);
                } else 
                    lifeChart.SetLocked();
            } else
                LifeChartHolder.HeightRequest = 0;
        }

        private void UpdateList() {
            // The collection itself is bound, so later additions and removals appear without
            // resetting ItemsSource.
            principleList.ItemsSource = lifePrinciples.Principles;

            PageTitle.TitleText = lifePrinciples.Title;
        }

        private async void OnMoreOptionsButtonClicked(object sender, EventArgs e) {
            await PrincipleListOptionsPopup.Show(lifePrinciples);
        }

        private async void OnAddPrinciplesClicked(object sender, EventArgs e) {
            await AddPrinciplePopup.ShowForCreate(lifePrinciples, null, null, null);
        }

        private void PrincipleReflected() {
            // Redraws the rows when a principle is reflected on elsewhere.
            principleList.Refresh<PrincipleWrapper>();
        }

        public void Refresh() {
            if(lifePrinciples.HasLifeChart) {
                lifeChart.Refresh();
            }
        }

        private void PrincipleAdded(PrincipleWrapper principleWrapper) {
            // Scrolls to the top only when the added principle belongs to this view's list.
            if(lifePrinciples != null && lifePrinciples.Principles.Contains(principleWrapper))
                principleList.ScrollTo(0);
        }

        ~LifePrincipleList() {
            Unsubscribe();
        }

        /// <summary>
        /// Removes the collection handler and both shared-model handlers. Calling it more than once
        /// is harmless, because removing a handler that isn't attached has no effect.
        /// </summary>
        public void Unsubscribe() {
            if(lifePrinciples != null) {
                lifePrinciples.Principles.CollectionChanged -= Principles_CollectionChanged;
            }
            PrinciplesModel.Instance.PrincipleReflected -= PrincipleReflected;
            PrinciplesModel.Instance.PrincipleAdded -= PrincipleAdded;
        }

        /// <summary>
        /// Forwards the inner list's scroll event with this view as the sender.
        /// </summary>
        void principleList_Scrolled(System.Object sender, Xamarin.Forms.ItemsViewScrolledEventArgs e) {
            OnScrolled?.Invoke(this, e);
        }
    }
}
