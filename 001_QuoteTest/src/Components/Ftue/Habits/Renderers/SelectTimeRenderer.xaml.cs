/*
 * A selectable time option for a setup screen. Without a time picker, a tap raises OnTapped
 * directly. With one, a tap focuses the picker, and a picked time is stored, announced through
 * OnTapped and then shown on the label. Selected swaps the frame and label colours between theme
 * resources.
 */
using QuoteTest.Scripts.Utilities.Extensions;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Ftue.Habits.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectTimeRenderer : ContentView
    {
        private bool hasTimePicker, selected;
        private TimeSpan? time;

        public bool HasTimePicker
        {
            get => hasTimePicker;
            set
            {
                hasTimePicker = value;
                // Turning the picker off leaves the label text as it was.
                if (hasTimePicker)
                {
                    TimeLabel.Text = "Other time";
                }
                TimePicker.IsEnabled = hasTimePicker;
            }
        }

        public event EventHandler OnTapped;

        public bool Selected
        {
            get => selected;
            set
            {
                selected = value;
                if (value)
                {
                    MainFrame.SetDynamicResource(BackgroundColorProperty, "ReflectPrimaryVariant");
                    TimeLabel.SetDynamicResource(Label.TextColorProperty, "DefaultBackgroundColor");
                }
                else
                {
                    // A plain colour here replaces the dynamic resource link set while selected.
                    MainFrame.BackgroundColor = Color.Transparent;
                    TimeLabel.SetDynamicResource(Label.TextColorProperty, "DefaultTextColor");
                    if (hasTimePicker)
                    {
                        TimeLabel.Text = "Other time";
                    }
                }
            }
        }

        public SelectTimeRenderer() => InitializeComponent();

        public TimeSpan? Time
        {
            get => time;
            set
            {
                time = value;
                // D2 pads each part to two digits, so 9 hours 5 minutes gives "09" and "05".
                TimeLabel.Text = "{0}:{1}".SwapPlaceholders(time.Value.Hours.ToString("D2"), time.Value.Minutes.ToString("D2"));
            }
        }

        private void Tapped(object sender, EventArgs e)
        {
            if (hasTimePicker is false)
            {
                OnTapped?.Invoke(this, EventArgs.Empty);
                return;
            }

            this.TimePicker.Focus();
        }

        private void TimePicker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // nameof(Time) is "Time", which matches the picker's own Time property name.
            if (e.PropertyName.Equals(nameof(Time)))
            {
                // The field is set before OnTapped so handlers reading Time see the new value.
                time = TimePicker.Time;
                OnTapped?.Invoke(this, EventArgs.Empty);
                // Runs after OnTapped, so a deselect inside a handler cannot leave "Other time" on
                // the label.
                Time = time;
            }
        }
    }
}
