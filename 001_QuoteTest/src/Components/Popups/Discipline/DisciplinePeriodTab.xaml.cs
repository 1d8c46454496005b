/*
 * Shows one discipline period as a tappable tab with upper-case text. Assigning DisciplinePeriod
 * refreshes the label. Select and Deselect switch between highlighted and dimmed styling, and a
 * tap raises Tapped with the stored period. The tab never changes its own selection, so the Tapped
 * handler must call Select or Deselect.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Discipline
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DisciplinePeriodTab : ContentView
    {
        private DisciplinePeriod disciplinePeriod;

        public event EventHandler<DisciplinePeriod> Tapped;

        public DisciplinePeriodTab()
        {
            InitializeComponent();
        }

        public DisciplinePeriod DisciplinePeriod
        {
            get => this.disciplinePeriod;
            set
            {
                this.disciplinePeriod = value;
                this.UpdateLabel();
            }
        }

        private void UpdateLabel()
        {
            this.PeriodLabel.Text = this.disciplinePeriod.ToString().ToUpperInvariant();
        }

        public void Select()
        {
            // Dynamic resources keep the highlight following the current theme's colors while the
            // tab stays selected.
            this.MainFrame.SetDynamicResource(Frame.BackgroundColorProperty, "ReflectPrimaryColor");
            this.PeriodLabel.SetDynamicResource(Label.TextColorProperty, "AlwaysWhite");
            this.PeriodLabel.Opacity = 1;
        }

        public void Deselect()
        {
            this.MainFrame.BackgroundColor = Color.Transparent;
            this.PeriodLabel.SetDynamicResource(Label.TextColorProperty, "DefaultTextColor");
            this.PeriodLabel.Opacity = 0.39;
        }

        private void OnTapped(object sender, EventArgs e)
        {
            // The original sender is forwarded, not this tab, along with the period stored at tap
            // time.
            this.Tapped?.Invoke(sender, this.disciplinePeriod);
        }
    }
}
