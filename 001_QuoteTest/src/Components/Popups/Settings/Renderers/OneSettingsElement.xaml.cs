/*
 * Implements one row of a settings list: a title and description plus a trailing control chosen by
 * ActionType, which can be a tap target with an arrow, a switch, a time picker, a stepper or a
 * picker. Each trailing control is created lazily, the first time its mode is entered or a
 * property needing it is set. It is then appended to MainHolder and kept, and only hidden when the
 * mode changes. The ActionType and SeparatorType setters recompute visibility only when the value
 * changes, so the constructor runs both updates once to apply the defaults. Events from the child
 * controls come back through the public handler methods and are re-raised as this row's events.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuoteTest.Components.Utilities;

namespace QuoteTest.Components.Popups.Settings.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OneSettingsElement : ContentView
    {
        /// <summary>
        /// Holds the enum's default value until ActionType is set; the constructor still applies
        /// that default through UpdateActionTypeHolders.
        /// </summary>
        ActionType actionType;

        public string ActionText
        {
            get => ActionTextLabel.Text;
            set => ActionTextLabel.Text = value;
        }

        public string DescriptionText
        {
            get => DescriptionLabel.Text;
            set => DescriptionLabel.Text = value;
        }

        public string GlyphIconText { get; set; }

        public bool IsToggled
        {
            // The switch exists only once the row has been in Toggle mode, so reading before that
            // gives false; the setter creates the switch if needed, hidden unless in Toggle mode.
            get => switchControl?.IsToggled ?? false;
            set
            {
                AddSwitchControl();
                switchControl.IsVisible = actionType == ActionType.Toggle;
                switchControl.IsToggled = value;
            }
        }

        public double DescriptionLabelWidthRequest
        {
            get => DescriptionLabel.WidthRequest;
            set => DescriptionLabel.WidthRequest = value;
        }

        public ActionType ActionType
        {
            get => actionType;
            set
            {
                // Skipping equal values means assigning the current mode does no work, which is
                // why the constructor must apply the initial state itself.
                if (actionType != value)
                {
                    actionType = value;
                    UpdateActionTypeHolders();
                }
            }
        }

        /// <summary>
        /// Defaults to Middle, which shows only the middle separator once the constructor runs
        /// UpdateSeparators.
        /// </summary>
        SeparatorType separatorType = SeparatorType.Middle;
        public SeparatorType SeparatorType
        {
            get => separatorType;
            set
            {
                if (separatorType != value)
                {
                    separatorType = value;
                    UpdateSeparators();
                }
            }
        }

        public event EventHandler OnTapped;
        public event EventHandler OnToggle;
        public event EventHandler PickerSelectedIndexChanged;
        public event EventHandler<PropertyChangedEventArgs> OnTimeChanged;
        public event EventHandler<ValueChangedEventArgs> StepperValueChanged;

        SettingsSwitchControl switchControl;
        SettingsTimePickerControl timePickerControl;
        SettingsStepperControl stepperControl;
        SettingsPickerControl pickerControl;

        public OneSettingsElement()
        {
            InitializeComponent();

            UpdateActionTypeHolders();
            UpdateSeparators();
        }

        /// <summary>
        /// Creates the switch at most once and appends it to MainHolder; later calls do nothing, so
        /// callers can invoke it before every access to switchControl.
        /// </summary>
        void AddSwitchControl()
        {
            if (switchControl == null)
            {
                switchControl = new SettingsSwitchControl { ParentComponent = this };
                MainHolder.Children.Add(switchControl);
            }
        }

        void AddPickerControl()
        {
            if (pickerControl == null)
            {
                pickerControl = new SettingsPickerControl { ParentComponent = this };
                MainHolder.Children.Add(pickerControl);
            }
        }

        void AddTimePickerControl()
        {
            if (timePickerControl == null)
            {
                timePickerControl = new SettingsTimePickerControl { ParentComponent = this };
                MainHolder.Children.Add(timePickerControl);
            }
        }

        void AddStepperControl()
        {
            if (stepperControl == null)
            {
                stepperControl = new SettingsStepperControl { ParentControl = this };
                MainHolder.Children.Add(stepperControl);
            }
        }

        /// <summary>
        /// Preview and Stepper rows ignore taps entirely, with no animation and no OnTapped. Other
        /// modes animate MainHolder and raise OnTapped before opening any picker, so subscribers
        /// see the tap first.
        /// </summary>
        void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (actionType == ActionType.Preview) return;
            if (actionType == ActionType.Stepper) return;

            AnimationUtils.ButtonClickAnimation(MainHolder);

            OnTapped?.Invoke(sender, e);

            if (actionType == ActionType.TimePick)
            {
                AddTimePickerControl();

                // AddTimePickerControl is normally a no-op here because entering TimePick mode
                // already created the control; OnFocus then opens it.
                timePickerControl.OnFocus();
            }

            if (actionType == ActionType.Picker)
            {
                AddPickerControl();

                // Unlike the time picker, this control may first be created here if nothing set
                // picker properties earlier, though entering Picker mode also creates it.
                pickerControl.OnFocus();
            }
        }

        public double StepperValue
        {
            get {
                // Even reading the value creates the stepper if it is absent, so a getter call can
                // add a control to MainHolder.
                AddStepperControl();

                return stepperControl.Value; 
            }
            set {
                AddStepperControl();

                stepperControl.Value = value;
            }
        }

        public TimeSpan TimeSpan
        {
            // Returns TimeSpan.Zero when no time picker exists yet, without creating one.
            get => timePickerControl?.Time ?? TimeSpan.Zero;
            set
            {
                AddTimePickerControl();
                timePickerControl.Time = value;
            }
        }

        public IList PickerItemSource
        {
            get => pickerControl.DataProvider;
            set
            {
                // Setting the items creates the picker, so items and selected index can be
                // configured before ActionType becomes Picker.
                AddPickerControl();

                pickerControl.DataProvider = value;
            }
        }

        public int PickerSelectedIndex
        {
            get => pickerControl.SelectedIndex;
            set
            {
                AddPickerControl();

                pickerControl.SelectedIndex = value;
            }
        }

        public void OnToggleChanged(object sender, ToggledEventArgs e)
        {
            // Passes the caller's sender through unchanged rather than substituting this row.
            OnToggle?.Invoke(sender, e);
        }

        public void OnPickedSelectedIndexChanged(object sender, EventArgs eventArgs)
        {
            PickerSelectedIndexChanged?.Invoke(sender, eventArgs);
        }

        /// <summary>
        /// Creates the control for the current mode if needed, then sets visibility on every
        /// control that exists. Controls from earlier modes stay in MainHolder but are hidden. For
        /// example, switching from Toggle to TimePick leaves the switch hidden and the time picker
        /// visible.
        /// </summary>
        void UpdateActionTypeHolders()
        {
            ClickHolder.IsVisible = actionType == ActionType.Click || actionType == ActionType.Preview;

            if (actionType == ActionType.Toggle)
            {
                AddSwitchControl();
            }

            if (switchControl != null)
            {
                switchControl.IsVisible = actionType == ActionType.Toggle;
            }

            if (actionType == ActionType.TimePick)
            {
                AddTimePickerControl();
            }

            if (timePickerControl != null)
            {
                timePickerControl.IsVisible = actionType == ActionType.TimePick;
            }

            // The arrow appears only in Click mode, because ClickHolder is visible for Click and
            // Preview and Preview is excluded here.
            ActionArrow.IsVisible = ClickHolder.IsVisible && actionType != ActionType.Preview;

            if (actionType == ActionType.Stepper)
            {
                AddStepperControl();
            }

            if (stepperControl != null)
            {
                stepperControl.IsVisible = actionType == ActionType.Stepper;
            }

            if (actionType == ActionType.Picker) AddPickerControl();

            if (pickerControl != null) pickerControl.IsVisible = actionType == ActionType.Picker;
        }

        /// <summary>
        /// Examples: BeginAndEnd shows the top and bottom separators and hides the middle one;
        /// MidleAndEnd shows middle and bottom; End shows only bottom.
        /// </summary>
        void UpdateSeparators()
        {
            topSeparator.IsVisible = separatorType == SeparatorType.Begin || separatorType == SeparatorType.BeginAndEnd;
            middleSeparator.IsVisible = separatorType == SeparatorType.Middle || separatorType == SeparatorType.MidleAndEnd;
            bottomSeparator.IsVisible = separatorType == SeparatorType.End || separatorType == SeparatorType.MidleAndEnd || separatorType == SeparatorType.BeginAndEnd;
        }

        public void OnStepperControlValueChanged(object sender, ValueChangedEventArgs e)
        {
            // Forwards the stepper's ValueChangedEventArgs unchanged, so subscribers get both the
            // old and the new value.
            StepperValueChanged?.Invoke(sender, e);
        }

        public void OnTimeChangedHandler(object sender, PropertyChangedEventArgs valueChangedEventArgs)
        {
            // Forwards the PropertyChangedEventArgs as received, so subscribers can check which
            // property of the time picker changed.
            OnTimeChanged?.Invoke(sender, valueChangedEventArgs);
        }
    }
}
