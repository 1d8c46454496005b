/*
 * Shows a discipline history chart for a chosen period inside an expander, with period tabs, a
 * toggle, min/max labels and a description. A tab tap or a toggle change updates SelectedPeriod or
 * the chart control's ShowTrueDiscipline and then calls Refresh. Refresh shows a loading
 * animation, awaits the provider's data, and then fills the chart control and the labels. Tabs are
 * looked up by name inside the expander content on each use. The refreshRequest counter is shared
 * by overlapping refreshes so that only the newest one writes its results.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Discipline;
using QuoteTest.Components.Popups.Discipline;

namespace QuoteTest.Components.Stats.Charts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisciplineStatView : ContentView
    {
        public DisciplinePeriod SelectedPeriod { get; set; }

        /// <summary>
        /// Raised after every expander tap with the expander's IsExpanded value.
        /// </summary>
        public event EventHandler<bool> OnExpanded;

        private readonly Scripts.Models.Discipline.UserDisciplineHistoryProvider disciplineHistoryProvider = new Scripts.Models.Discipline.UserDisciplineHistoryProvider();
        /// <summary>
        /// Each Refresh increments this and keeps its own copy, which it compares again after the
        /// await.
        /// </summary>
        int refreshRequest;

        public DisciplineStatView()
        {
            InitializeComponent();

            if (DisciplineControl.Effects.Count > 0)
            {
                // Walks backward so that RemoveAt does not shift entries that are still to be
                // checked, which removes every TouchEffect on the chart control.
                for (int i = DisciplineControl.Effects.Count - 1; i >= 0; i--)
                {
                    if (DisciplineControl.Effects[i] is Xamarin.CommunityToolkit.Effects.TouchEffect)
                    {
                        DisciplineControl.Effects.RemoveAt(i);
                    }
                }
            }
            DisciplineControl.LegendLabel.Text = "Discipline Progress";
        }

        private void Expander_OnTapped(object sender, EventArgs e)
        {
            DeselectAllTabs();
            Select(SelectedPeriod);
            ExpandIcon.Glyph = Expander.IsExpanded ? "\uF615" : "\uF616";
            OnExpanded?.Invoke(this, Expander.IsExpanded);
        }

        private void DisciplinePeriodTab_OnTapped(object sender, DisciplinePeriod e)
        {
            // Tapping the period that is already selected causes no reload.
            if (SelectedPeriod != e)
            {
                SelectedPeriod = e;
                Refresh();
            }
        }

        private void DeselectAllTabs()
        {
            var holder = GetPeriodTabsHolder();
            // With no expander content or no TabHolder, no tab state changes.
            if(holder == null) return;
            
            foreach (var child in holder.Children)
            {
                if(child is Popups.Discipline.DisciplinePeriodTab periodTab)
                {
                    periodTab.Deselect();
                }
            }
        }

        private Layout<View> GetPeriodTabsHolder()
        {
            // Returns null when the content is missing or when its name scope has no element named
            // TabHolder.
            return Expander.Content?.FindByName<Layout<View>>("TabHolder");
        }

        private void Select(DisciplinePeriod disciplinePeriod)
        {
            var holder = GetPeriodTabsHolder();
            if(holder == null) return;
            
            foreach (var child in holder.Children)
            {
                if(child is Popups.Discipline.DisciplinePeriodTab periodTab)
                {
                    // Every tab whose period matches gets selected, so two tabs with the same
                    // period would both highlight.
                    if(periodTab.DisciplinePeriod == disciplinePeriod)
                    {
                        periodTab.Select();
                    }
                }
            }
        }

        /// <summary>
        /// async void: callers cannot await it, and overlapping calls (rapid tab or toggle changes)
        /// may finish out of order, so only the most recently started one sets the chart.
        /// </summary>
        public async void Refresh()
        {
            // For example, two quick calls set the counter to 1 and then 2. When call 1 resumes, 1
            // != 2, so it returns and leaves the screen to call 2.
            var request = ++refreshRequest;
            DeselectAllTabs();
            Select(SelectedPeriod);
            DisciplineControl.Reset();
            DisciplineControl.ChartHolder.IsVisible = false;
            MinMaxHolderStats.Opacity = 0;
            LoadingAnimation.IsVisible = true;
            LoadingAnimation.StartLoadingAnimation();
            var data = await disciplineHistoryProvider.GetData(SelectedPeriod);
            // A stale call leaves the loading animation running, because the newer call ends it.
            if (request != refreshRequest)
                return;
            
            LoadingAnimation.EndLoadingAnimation();
            LoadingAnimation.IsVisible = false;
            DisciplineControl.ChartHolder.IsVisible = true;
            DisciplineControl.ReferencePeriod = SelectedPeriod;
            DisciplineControl.Refresh(disciplineHistoryProvider.LastPointEntry, data);
            // The int casts truncate toward zero, so 7.9 shows as "7" and -2.5 as "-2".
            MaxValueLabel.Text = ((int)DisciplineControl.ChartMaxValue).ToString();
            MinValueLabel.Text = ((int)DisciplineControl.ChartMinValue).ToString();
            MinMaxHolderStats.FadeTo(1, 400);

            DisciplinePointsDescription.Text = disciplineHistoryProvider.Description;
        }
        private View GetMinMaxHolderStats()
        {
            // Returns null when there is no content or no element with this name.
            return Expander.Content?.FindByName<Layout<View>>("MinMaxHolderStats");
        }

        private Label GetLabel(string name)
        {
            return Expander.Content?.FindByName<Label>(name);
        }

        private Span GetSpan(string name)
        {
            return Expander.Content?.FindByName<Span>(name);
        }

        private void TrueDisciplineOnToggled(object sender, ToggledEventArgs e)
        {
            // Refreshes only when the switch differs from the chart's current setting, so a
            // Toggled event that carries an unchanged value does not reload.
            if (DisciplineToggle.IsToggled != DisciplineControl.ShowTrueDiscipline)
            {
                DisciplineControl.ShowTrueDiscipline = DisciplineToggle.IsToggled;
                Refresh();
            }
        }
    }
}
