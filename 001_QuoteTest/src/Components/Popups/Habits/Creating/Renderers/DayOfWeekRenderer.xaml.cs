/*
 * Shows one day of the week with a tappable icon that toggles whether it is selected. Both values
 * are two-way bindable properties, and every change to them passes through OnPropertyChanged,
 * which refreshes the label text, recolours the icon and raises OnSelectedChanged.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Habits.Creating.Renderers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DayOfWeekRenderer : ContentView
    {
        public static readonly BindableProperty DayOfWeekProperty = BindableProperty.Create(
            nameof(DayOfWeek),
            typeof(DayOfWeek),
            typeof(DayOfWeekRenderer),
            DayOfWeek.Monday,
            BindingMode.TwoWay);
        public static readonly BindableProperty IsSelectedProperty = BindableProperty.Create(
            nameof(IsSelected),
            typeof(bool),
            typeof(DayOfWeekRenderer),
            true,
            BindingMode.TwoWay);
        
        public DayOfWeekRenderer()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Raised after the icon is recoloured, whether the change came from a tap or from a
        /// binding.
        /// </summary>
        public event EventHandler OnSelectedChanged;
        
        public DayOfWeek DayOfWeek
        {
            get => (DayOfWeek) GetValue(DayOfWeekProperty);
            set => SetValue(DayOfWeekProperty, value);
        }
        
        public bool IsSelected
        {
            get => (bool) GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Bindable property changes arrive here by name, and comparing against each registered
        /// name picks which part of the view to refresh.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            
            if (DayOfWeekProperty.PropertyName.Equals(propertyName))
            {
                DayOfTheWeekLabel.Text = DayOfWeek.ToString();
            }
            
            if (IsSelectedProperty.PropertyName.Equals(propertyName))
            {
                // A dynamic resource is used so the colour follows later changes to that resource
                // key; true picks "DefaultIconColor" and false picks "GrayBackgroundColor".
                SelectedIcon.SetDynamicResource(
                    Utilities.Image.IconFontImage.IconColorProperty,
                    IsSelected ? "DefaultIconColor" : "GrayBackgroundColor");
                
                OnSelectedChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        
        private void SelectedIcon_OnTapped(object sender, EventArgs e)
        {
            // Setting the value through SetValue lets the two-way binding update its source and
            // triggers OnPropertyChanged, which raises the event.
            IsSelected = !IsSelected;
        }
    }
}
