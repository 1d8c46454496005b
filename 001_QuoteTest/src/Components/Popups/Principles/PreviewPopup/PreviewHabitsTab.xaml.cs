/*
 * Shows a principle's habits in a preview tab and, only for the user's own principle, an add-habit
 * button. Whenever the binding context or a matching new habit arrives, UpdateHabitHolder rebuilds
 * the list. It reuses grid children by index, adds new auto-height rows as needed and hides
 * surplus children rather than removing them.
 */
using System;
using QuoteTest.Scripts.Models.Habits;
using QuoteTest.Scripts.Models.Principles;
using QuoteTest.Scripts.Models.Progression;
using QuoteTest.Scripts.Utilities;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuoteTest.Components.Popups.Principles.PreviewPopup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PreviewHabitsTab
    {
        public PreviewHabitsTab()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only a PreviewBindingContext triggers a rebuild; any other or null context leaves the
        /// current views untouched.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            PreviewBindingContext context = BindingContext as PreviewBindingContext;

            if (context != null)
            {
                UpdateHabitHolder(context.PrincipleWrapper);
            }
        }

        /// <summary>
        /// Child i always shows habit i. For example, with 3 existing children and 2 habits,
        /// children 0 and 1 are rebound and child 2 is hidden; with 5 habits, all 3 are rebound and
        /// two new views go into rows 3 and 4.
        /// </summary>
        private void UpdateHabitHolder(PrincipleWrapper principle)
        {
            // Every day-info in one rebuild shares this single zero-time date for today.
            DateTime today = TimeUtil.GetDateZeroTime(DateTime.Today);

            for (int i = 0; i < principle.Habits.Count; i++)
            {
                Scripts.Messages.Habits.HabitWrapper habitWrapper = principle.Habits[i];
                Components.Habits.Data.HabitDayInfo dayInfo = new Components.Habits.Data.HabitDayInfo {Habit = habitWrapper, Date = today};

                Components.Habits.HabitView view = null;
                if (i < HabitsContainer.Children.Count)
                {
                    view = (Components.Habits.HabitView) HabitsContainer.Children[i];
                    
                    view.BindingContext = dayInfo;
                    view.IsVisible = true;
                }
                else
                {
                    view = new Components.Habits.HabitView();
                    // Views created here cannot complete habits; reused children keep whatever
                    // setting they already have.
                    view.CanCompleteHabit = false;
                    HabitsContainer.RowDefinitions.Add(new RowDefinition {Height = GridLength.Auto});
                    Grid.SetRow(view, i);
                    view.BindingContext = dayInfo;
                    HabitsContainer.Children.Add(view);
                }

                // The first row shows no separator, so separators appear only between habits.
                view.SeparatorVisible = i != 0;
            }

            for (int i = principle.Habits.Count; i < HabitsContainer.Children.Count; i++)
            {
                HabitsContainer.Children[i].IsVisible = false;
            }

            EmptyView.IsVisible = principle.Habits.Count == 0;
            NoHabitsLabel.Text = principle.IsMyPrinciple ? "You do not have any habits" : "There are no habits";

            bool showAddHabitButton = principle.IsMyPrinciple;
            BtnAddHabit.IsVisible = showAddHabitButton;
            // This assumes MainHolder has at least two row definitions; a zero height collapses
            // the button's row so it takes no space.
            MainHolder.RowDefinitions[1] = new RowDefinition {Height = showAddHabitButton ? 50 : 0};
        }

        /// <summary>
        /// The principle passed on stays null if the context is not a PreviewBindingContext.
        /// </summary>
        private async void BtnAddHabit_OnClicked(object sender, EventArgs e)
        {
            if (ProgressionUtil.CanAddHabit())
            {
                Scripts.Models.Principles.PrincipleWrapper principleWrapper = null;
                PreviewBindingContext context = BindingContext as PreviewBindingContext;
                if (context != null)
                {
                    principleWrapper = context.PrincipleWrapper;
                }

                await Components.Popups.Habits.Creating.ChoseHabitCreationTypePopup.Show(principleWrapper);
            }
            else
            {
                await Components.Popups.Payments.NewPayment.PaymentConversionPopup.Show(true, Scripts.Payments.GoPremiumReason.AddHabit);
            }
        }

        /// <summary>
        /// A rebuild happens only when the habit's principle Id equals the previewed principle's
        /// Id; null inputs or other principles are ignored.
        /// </summary>
        public void OnHabitCreated(QuoteTest.Scripts.Messages.Habits.HabitWrapper habitWrapper)
        {
            PreviewBindingContext context = BindingContext as PreviewBindingContext;

            if (context != null && habitWrapper != null && habitWrapper.MyPrinciple != null &&
                context.PrincipleWrapper != null && habitWrapper.MyPrinciple.Id == context.PrincipleWrapper.Id)
            {
                UpdateHabitHolder(context.PrincipleWrapper);
            }
        }
    }
}
