/*
 * A settings row view whose trailing action area shows a click arrow, a switch, a time picker or a
 * stepper according to ActionType, and whose separator lines follow SeparatorType. The switch,
 * time picker and stepper are each created on first need, added once to MainHolder and afterwards
 * only shown or hidden, so changing modes hides earlier controls rather than removing them. The
 * public handler methods re-raise child events as OnToggle, OnTimeChanged and StepperValueChanged.
 * Taps animate the row and raise OnTapped, except in Preview and Stepper modes.
 */
using QuoteTest.Components.Utilities;
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.SettingsPopup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OneSettingsElement : ContentView
    {
        /// <summary>
        /// Defaults to Middle, so a new row shows only the middle separator once the constructor
        /// applies it.
        /// </summary>
        private SeparatorType separatorType = SeparatorType.Middle;
        /// <summary>
        /// Starts at the enum's default value, which the constructor applies explicitly because the
        /// ActionType setter skips unchanged values.
        /// </summary>
        private ActionType actionType;

        private SettingsSwitchControl switchControl;
        private SettingsTimePickerControl timePickerControl;

        private SettingsStepperControl stepperControl;

        public event EventHandler OnTapped;

        public event EventHandler OnToggle;


        public event EventHandler<PropertyChangedEventArgs> OnTimeChanged;


        public event EventHandler<ValueChangedEventArgs> StepperValueChanged;

        public string ActionText
        {
            get
            {
                return ActionTextLabel.Text;
            }
            set
            {
                ActionTextLabel.Text = value;
            }
        }

        public string DescriptionText
        {
            get
            {
                return DescriptionLabel.Text;
            }
            set
            {
                DescriptionLabel.Text = value;
            }
        }

        public string GlyphIconText
        {
            get
            {
                // The cast assumes GlyphIcon's Source is a FontImageSource; any other source type
                // throws InvalidCastException, in both the getter and the setter.
                return ((FontImageSource)GlyphIcon.Source).Glyph;
            }
            set
            {
                ((FontImageSource)GlyphIcon.Source).Glyph = value;
            }
        }

        public bool IsToggled
        {
            get
            {
                // Reading does not create the switch; a row that never had one reports false.
                if (switchControl == null)
                    return false;

                return switchControl.IsToggled;
            }
            set
            {
                // The switch is created if needed, hidden unless the row is in Toggle mode.
                AddSwitchControl();
                switchControl.IsVisible = actionType == ActionType.Toggle;
                switchControl.IsToggled = value;
            }
        }

        public double DescriptionLabelWidthRequest
        {
            get
            {
                return DescriptionLabel.WidthRequest;
            }
            set
            {
                DescriptionLabel.WidthRequest = value;
            }
        }

        public ActionType ActionType
        {
            get
            {
                return actionType;
            }
            set
            {
                // Assigning the current value does nothing, so the holders are only recomputed on
                // a real change.
                if (actionType != value)
                {
                    actionType = value;
                    UpdateActionTypeHolders();
                }
               
            }
        }

        public SeparatorType SeparatorType
        {
            get
            {
                return separatorType;
            }
            set
            {
                if (separatorType != value)
                {
                    separatorType = value;
                    UpdateSeparators();
                }
            }
        }

        public double StepperValue
        {
            get
            {
                // Unlike the IsToggled and TimeSpan getters, reading this creates the stepper if
                // it does not exist yet.
                AddStepperControl();
                return stepperControl.Value;
            }
            set
            {
                AddStepperControl();

                stepperControl.Value = value;
            }
        }

        public TimeSpan TimeSpan
        {
            get
            {
                // Reading does not create the picker; a row without one reports a zero time.
                if (timePickerControl == null)
                    return TimeSpan.Zero;

                return timePickerControl.Time;
            }
            set
            {
                AddTimePickerControl();

                timePickerControl.Time = value;
            }
        }

        public OneSettingsElement()
        {
            // Must run first, because both update methods touch elements named in the XAML.
            InitializeComponent();

            UpdateActionTypeHolders();

            UpdateSeparators();
        }

        private void AddSwitchControl()
        {
            // The null check makes repeated calls harmless, so each control is created and added
            // to MainHolder at most once.
            if (switchControl == null)
            {
                switchControl = new SettingsSwitchControl();
                switchControl.ParentComponent = this;
                MainHolder.Children.Add(switchControl);
            }
        }

        private void AddTimePickerControl()
        {
            if (timePickerControl == null)
            {
                timePickerControl = new SettingsTimePickerControl();
                timePickerControl.ParentComponent = this;
                MainHolder.Children.Add(timePickerControl);
            }
        }

        private void AddStepperControl()
        {
            if (stepperControl == null)
            {
                stepperControl = new SettingsStepperControl();
                stepperControl.ParentControl = this;
                MainHolder.Children.Add(stepperControl);
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Preview and Stepper rows ignore taps entirely: no animation and no OnTapped.
            if (actionType == ActionType.Preview)
                return;

            if (actionType == ActionType.Stepper)
                return;


            AnimationUtils.ButtonClickAnimation(MainHolder);

            // Listeners get the gesture's sender and args, and run before the time picker is
            // focused.
            OnTapped?.Invoke(sender, e);


            if (actionType == ActionType.TimePick)
            {
                // The picker may not exist yet, so it is created before OnFocus is called on it.
                AddTimePickerControl();

                timePickerControl.OnFocus();
            }
        }


        public void OnToggleChanged(object sender, ToggledEventArgs e)
        {
            OnToggle?.Invoke(sender, e);
        }

        private void UpdateActionTypeHolders()
        {
            // For example, Click shows the holder and the arrow, Preview shows the holder without
            // the arrow, and Toggle, TimePick or Stepper hide the holder.
            ClickHolder.IsVisible = actionType == ActionType.Click ||  actionType == ActionType.Preview;
            
            if (actionType == ActionType.Toggle)
            {
                AddSwitchControl();
            }
            // Visibility is also set on a control left from a previous mode, so leaving Toggle
            // hides the switch instead of removing it.
            if (switchControl != null)
                switchControl.IsVisible = actionType == ActionType.Toggle;

            if (actionType == ActionType.TimePick)
            {
                AddTimePickerControl();
            }
            if (timePickerControl != null)
                timePickerControl.IsVisible = actionType == ActionType.TimePick;

            // Depends on ClickHolder's visibility being set above, so this line must stay after
            // it.
            ActionArrow.IsVisible = ClickHolder.IsVisible && actionType != ActionType.Preview;

            if (actionType == ActionType.Stepper)
            {
                AddStepperControl();
            }

            // Same pattern as the switch and picker: created only for Stepper, hidden in any other
            // mode.
            if (stepperControl != null)
                stepperControl.IsVisible = actionType == ActionType.Stepper;
        }

        private void UpdateSeparators()
        {
            // Begin and MidleAndEnd are the enum's member names as declared. BeginAndEnd shows
            // top and bottom lines, MidleAndEnd shows middle and bottom, and End shows only
            // bottom.
            topSeparator.IsVisible = (separatorType == SeparatorType.Begin) || (separatorType == SeparatorType.BeginAndEnd);
            // Middle alone shows just the middle line; Begin alone shows only the top one.
            middleSeparator.IsVisible = (separatorType == SeparatorType.Middle) || (separatorType == SeparatorType.MidleAndEnd);
            bottomSeparator.IsVisible = (separatorType == SeparatorType.End) || (separatorType == SeparatorType.MidleAndEnd) || (separatorType == SeparatorType.BeginAndEnd);
        }



        public void OnStepperControlValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Re-raises with the original sender and args so listeners see the stepper's value
            // change unchanged.
            StepperValueChanged?.Invoke(sender, e);
        }

        public void OnTimeChangedHandler(object sender, PropertyChangedEventArgs valueChangedEventArgs)
        {
            // Passes the picker's property-change args through as they arrive; no filtering on the
            // property name happens here.
            OnTimeChanged?.Invoke(sender, valueChangedEventArgs);
        }
    }
}
