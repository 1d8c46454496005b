/*
 * Shows one principle for one day, with a row for each habit that passes that day's filter, and
 * refreshes in place. Setting the binding context rebuilds the view through Refresh. Rebuilding
 * reuses existing grid rows and hides the ones left over. OnlyRefresh instead updates the title
 * and asks the existing habit rows to redraw themselves. Tapping the principle opens a preview
 * popup. The add-habit button opens either a habit-creation popup or a payment popup, depending on
 * ProgressionUtil.CanAddHabit, and the public flags can turn each of these actions off.
 */
using System;
using QuoteTest.Components.Habits.Data;
using QuoteTest.Components.Popups.Habits.Creating;
using QuoteTest.Components.Popups.Payments.NewPayment;
using QuoteTest.Components.Popups.Principles;
using QuoteTest.Components.Utilities;
using QuoteTest.Scripts.Messages.Habits;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Payments;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Habits
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrincipleHomeScreenRenderer : ContentView, IRefreshableRenderer
    {
        /// <summary>
        /// Only HabitView rows created after this is set take the value; rows that already exist
        /// keep their own setting.
        /// </summary>
        public bool CanCompleteHabits { get; set; } = true;
        public bool CanAddHabitEnabled { get; set; } = true;
        public bool CanOpenPrinciplePopup = true;

        public PrincipleHomeScreenRenderer()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            Refresh();
        }

        public float MainFrameCornerRadius
        {
            get { return MainFrame.CornerRadius; }
        }

        public void Refresh()
        {
            // If the binding context is null or any other type, the view is left as it was.
            if (BindingContext is PrinciplesForDayInfo info)
            {
                UpdateView(info);
            }
        }

        private void UpdateView(PrinciplesForDayInfo habitsForDay)
        {
            PrincipleText.Text = habitsForDay.Principle.Title;
            UpdateHabits(habitsForDay);
        }

        /// <summary>
        /// Adds, removes and rebinds no rows, so a change to the habit list or to the filter needs
        /// Refresh instead.
        /// </summary>
        public void OnlyRefresh()
        {
            if (BindingContext is PrinciplesForDayInfo info)
            {
                PrincipleText.Text = info.Principle.Title;
            }
            
            //update all habit renderers
            for (int i = 0; i < HabitHolder.Children.Count; i++)
            {
                View v = HabitHolder.Children[i];
                // Hidden rows that are still enabled are refreshed too; only disabled rows are
                // skipped.
                if (v is HabitView holder && holder.IsEnabled)
                {
                    holder.Refresh();
                }
            }
        }

        /// <summary>
        /// Example: if the grid has 5 rows and 3 habits pass, rows 0 to 2 are rebound and shown and
        /// rows 3 and 4 are hidden. If 7 pass, all 5 rows are reused and two auto-height rows are
        /// added at rows 5 and 6.
        /// </summary>
        private void UpdateHabits(PrinciplesForDayInfo habitsForDay)
        {
            PrincipleWrapper principleWrapper = habitsForDay.Principle;
            int habitCount = 0;
            for (int i = 0; i < principleWrapper.Habits.Count; i++)
            {
                var habit = principleWrapper.Habits[i];
                //check for the filter
                if (habitsForDay.ShouldIncludeHabit == null ||
                    habitsForDay.ShouldIncludeHabit.Invoke(habit, habitsForDay.Date))
                {
                    HabitDayInfo d = new HabitDayInfo
                    {
                        Habit = habit,
                        Date = habitsForDay.Date
                    };

                    // habitCount counts only included habits, so filtered-out habits leave no gap
                    // in the grid.
                    if (habitCount < HabitHolder.Children.Count)
                        //there are enough children to properly update it
                    {
                        View v = HabitHolder.Children[habitCount];
                        v.BindingContext = d;
                        v.IsVisible = true;
                    }
                    else
                    {
                        HabitView view = new HabitView() {CanCompleteHabit = CanCompleteHabits};
                        HabitHolder.RowDefinitions.Add(new RowDefinition() {Height = GridLength.Auto});
                        Grid.SetRow(view, habitCount);
                        view.BindingContext = d;
                        HabitHolder.Children.Add(view);
                    }

                    habitCount++;
                }
            }

            // Hidden rows keep their old binding context until a later update reuses them.
            for (int i = habitCount; i < HabitHolder.Children.Count; i++)
            {
                HabitHolder.Children[i].IsVisible = false;
            }

            AddHabitHolder.IsVisible = HabitVisualSettings.Instance.ShowAddHabit;
        }

        protected override void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            // The colour goes only to rows that exist when it changes; rows created later by
            // UpdateHabits are not given it here.
            if (VisualElement.BackgroundColorProperty.PropertyName.Equals(propertyName))
            {
                //update all bg colors
                for (int i = 0; i < HabitHolder.Children.Count; i++)
                {
                    (HabitHolder.Children[i] as HabitView).MainViewBgColor = BackgroundColor;
                }
            }
        }

        /// <summary>
        /// Does nothing unless the binding context is a PrinciplesForDayInfo and
        /// CanOpenPrinciplePopup is true.
        /// </summary>
        private async void OnPrincipleClicked(object sender, EventArgs e)
        {
            if (BindingContext is PrinciplesForDayInfo info)
            {
                if (CanOpenPrinciplePopup)
                {
                    await PrinciplePreviewPopup.Show(info.Principle);
                }
            }
        }
        
        /// <summary>
        /// UpdateHabits hides only trailing rows, so a hidden first row means no habit is shown and
        /// null is returned.
        /// </summary>
        public HabitView GetFirstHabitView()
        {
            if (HabitHolder.Children.Count > 0)
            {
                if (HabitHolder.Children[0] is HabitView view && view.IsVisible)
                {
                    return view;
                }
            }

            return null;
        }

        private async void BtnAddHabit_OnClicked(object sender, EventArgs e)
        {
            if (!CanAddHabitEnabled)
            {
                return;
            }
            // Stays null when the binding context is not a PrinciplesForDayInfo, and that null is
            // passed on to the creation popup.
            PrincipleWrapper wrapper = null;
            if (BindingContext is PrinciplesForDayInfo dayInfo)
            {
                wrapper = dayInfo.Principle;
            }

            // When ProgressionUtil.CanAddHabit is false, the payment popup opens with the AddHabit
            // reason in place of the creation popup.
            if (ProgressionUtil.CanAddHabit())
            {
                await ChoseHabitCreationTypePopup.Show(wrapper);
            }
            else
            {
                await PaymentConversionPopup.Show(true, GoPremiumReason.AddHabit);
            }
        }
    }
}
