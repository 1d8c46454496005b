/*
 * Draws one day's bar in a habit stats chart. When a HabitDailyStats becomes the binding context,
 * it shows the weekday's first letter and sets the bar height to RelativeProgress times the
 * holder's height, either at once or animated. The holder's height may not be known yet, so a
 * later height change on it resizes the bar again.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Stats.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HabitDayRenderer : ContentView
    {
        public bool Animate { get; set; } = true;
        public bool IntegerValues { get; set; } = true;

        public HabitDayRenderer()
        {
            InitializeComponent();
        }

        void MainHolder_OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only height changes matter; other property notifications are ignored.
            if (Grid.HeightProperty.PropertyName.Equals(e.PropertyName))
                SetHeightBar();
        }

        void SetHeightBar()
        {
            if (BindingContext is Charts.HabitDailyStats habitDailyStats)
                Bar.HeightRequest = habitDailyStats.RelativeProgress * MainHolder.Height;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (BindingContext is Charts.HabitDailyStats habitDailyStats)
                UpdateView(habitDailyStats);
        }

        void UpdateView(Charts.HabitDailyStats habitDailyStats)
        {   
            // For example, Monday gives "M", while Tuesday and Thursday both give "T".
            DayOfWeekLabel.Text = habitDailyStats.DayOfWeek.ToString().Substring(0, 1).ToUpperInvariant();

            if (Animate)      
                AnimateBar(habitDailyStats);      
            else
                SetHeightBar();
        }

        void AnimateBar(Charts.HabitDailyStats habitDailyStats)
        {
            // Stops any running bar animation and resets the bar to zero, so a new context
            // restarts the bar from empty.
            this.CancelAnimations();
            Bar.HeightRequest = 0;
            Animation animation = new Animation(
               new Action<double>(
                    d => Bar.HeightRequest = d * MainHolder.Height),
                    0, habitDailyStats.RelativeProgress,
                    Easing.SinOut);
            animation.Commit(this,
                name: "BarUpdate",
                length: 1400,
                rate: 30,
                easing: Easing.SinOut,
                finished: (d1, d2) => { });
        }
    }
}
