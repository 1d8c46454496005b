/*
 * Shows one discipline history provider's chart in a modal popup, with tabs for switching the
 * period. The constructor fills the title, description and line color from the provider. When the
 * popup starts, it loads the week period and logs an analytics event. Tab taps go through Select,
 * which loads data asynchronously, then refreshes the chart and the min/max labels. LayoutChildren
 * lays the content out at a fixed design width and scales MainHolder to fit the real width.
 */
using QuoteTest.Scripts.Models.Discipline;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Utilities;
using QuoteTest.Scripts.Utilities.Analytics;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Discipline
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisciplinePreviewPopup : Utilities.RPopup
    {
        readonly DisciplineHistoryProvider provider;
        /// <summary>
        /// Each Select call increments this; a load whose number no longer matches after its await
        /// drops its result.
        /// </summary>
        int selectRequest;

        public DisciplinePreviewPopup(DisciplineHistoryProvider disciplineHistoryProvider)
        {
            InitializeComponent();

            DisciplineControl.ReferenceLabel.Margin = 0;
            DisciplineControl.LineColor = disciplineHistoryProvider.DefaultLineColor;
            DisciplineControl.CurrentDisciplinePoints.Margin = 0;

            PopupPageTitle.TitleText = disciplineHistoryProvider.Name;
            this.provider = disciplineHistoryProvider;

            DisciplinePointsDescription.Text = provider.Description;

            // Only habit streak providers show HabitView; for other providers it stays as the XAML
            // sets it.
            if (disciplineHistoryProvider is HabitStreakHistoryProvider habitStreakHistoryProvider)
            {
                HabitView.IsVisible = true;
                HabitView.BindingContext = habitStreakHistoryProvider.Habit.ToTodayDayInfo();
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Week is the initial period each time the popup starts.
            Select(DisciplinePeriod.Week);
            AnalyticsTracker.SendEvent("DisciplinePopupOpened", "DisciplineType", provider.Name);
        }

        public static Task Show(DisciplineHistoryProvider disciplineHistoryProvider)
        {
            return PopupManager.PushModalAsync(new DisciplinePreviewPopup(disciplineHistoryProvider), true);
        }

        protected override void LayoutChildren(double x, double y, double width, double height)
        {
            var mainScale = ViewUtility.CalculateScaleForWidth(width);

            if (Device.RuntimePlatform == Device.iOS)
            {
                var safeInsets = this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SafeAreaInsets();

                // On iOS, content moves down by the top inset and loses both insets from its
                // height, so it stays inside the safe area before scaling.
                y += safeInsets.Top;
                height -= safeInsets.Bottom + safeInsets.Top;
            }
            // Height is divided by the scale so that scaling MainHolder restores it: with a scale
            // of 1.5 and a height of 900, children get 600, which scales back to 900.
            base.LayoutChildren(x, y, ViewUtility.MadeForWidth, height / mainScale);

            MainHolder.Scale = mainScale;
        }

        /// <summary>
        /// Async void so tab taps can call it directly; a fast second tap can start a second load,
        /// and only the most recently started load writes the chart and labels.
        /// </summary>
        async void Select(DisciplinePeriod disciplinePeriod)
        {
            var request = ++selectRequest;
            DeselectAllTabs();
            GetTab(disciplinePeriod)?.Select();

            // The old chart is cleared and hidden before the await, so the previous period never
            // shows during loading.
            DisciplineControl.Reset();

            DisciplineControl.ChartHolder.IsVisible = false;
            MinMaxHolderStats.Opacity = 0;
            LoadingAnimation.IsVisible = true;
            LoadingAnimation.StartLoadingAnimation();
            var chartData = await provider.GetData(disciplinePeriod);
            // If Month (request 2) is tapped while Week (request 1) is loading, Week's data
            // arrives with 1 ≠ 2 and is discarded, leaving the loading animation for request 2 to
            // end.
            if (request != selectRequest)
                return;
            LoadingAnimation.EndLoadingAnimation();
            LoadingAnimation.IsVisible = false;
            DisciplineControl.ChartHolder.IsVisible = true;

            DisciplineControl.ReferencePeriod = disciplinePeriod;
            DisciplineControl.Refresh(provider.LastPointEntry, chartData);
            // The int cast truncates, so a maximum of 7.9 shows as 7.
            MaxValueLabel.Text = ((int)DisciplineControl.ChartMaxValue).ToString();
            MinValueLabel.Text = ((int)DisciplineControl.ChartMinValue).ToString();
            MinMaxHolderStats.FadeTo(1);
        }

        /// <summary>
        /// Returns the first tab child whose period matches, or null; Select uses ?. so a missing
        /// tab just skips highlighting.
        /// </summary>
        DisciplinePeriodTab GetTab(DisciplinePeriod disciplinePeriod)
        {
            foreach (var child in TabHolder.Children)
            {
                if (child is DisciplinePeriodTab disciplinePeriodTab && disciplinePeriodTab.DisciplinePeriod == disciplinePeriod)
                {
                    return disciplinePeriodTab;
                }
            }

            return null;
        }

        void DeselectAllTabs()
        {
            foreach (var child in TabHolder.Children)
            {
                if (child is DisciplinePeriodTab disciplinePeriodTab)
                {
                    disciplinePeriodTab.Deselect();
                }
            }
        }

        void OnTabTapped(object sender, DisciplinePeriod e)
        {
            Select(e);
        }
    }
}
