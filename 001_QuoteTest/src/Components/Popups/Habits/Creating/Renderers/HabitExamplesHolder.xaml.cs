/*
 * Fills a grid with one habit example renderer per habit in the bound category and passes each
 * renderer's selection on as this view's own event. On each new binding the existing child views
 * are reused by position and only get a new binding context. Rows are added only when the new list
 * is longer than any earlier one. Extra children are hidden rather than removed.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static QuoteTest.Scripts.Messages.AppMechanics.HabitSettings;
using QuoteTest.Scripts.Messages.Habits;

namespace QuoteTest.Components.Popups.Habits.Creating.Renderers
{
    public partial class HabitExamplesHolder : ContentView
    {
        public event EventHandler<HabitWrapper> OnSelectedHabit;

        public HabitExamplesHolder()
        {
            InitializeComponent();
        }

        ~HabitExamplesHolder()
        {
            foreach (var view in Holder.Children)
            {
                var rend = view as HabitExampleRenderer;

                if (rend != null)
                {
                    rend.OnSelectedHabit -= OnSelectedHabit;
                }
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext is HabitCategoryExample habitCategoryExample)
            {
                UpdateView(habitCategoryExample);
            }
        }

        private void UpdateView(HabitCategoryExample habitCategoryExample)
        {
            List<HabitWrapper> examples = habitCategoryExample.Habits;
            for (int i = 0; i < examples.Count; i++)
            {
                var wrapper = examples[i];
                HabitExampleRenderer renderer;
                // Reuse by position: with 3 existing children and 5 habits, children 0–2 are
                // rebound and two renderers are created for indexes 3 and 4.
                if (i < Holder.Children.Count)
                {
                    View view = Holder.Children[i];
                    view.BindingContext = wrapper;
                    view.IsVisible = true;
                }
                else
                {
                    renderer = new HabitExampleRenderer();
                    renderer.OnSelectedHabit += OnSelectedHabitWrapper;
                    // Each new renderer gets its own auto-height row at index i, so row count and
                    // child count grow together.
                    Holder.RowDefinitions.Add(new RowDefinition(){Height = GridLength.Auto});
                    Grid.SetRow(renderer, i);
                    renderer.BindingContext = wrapper;
                    Holder.Children.Add(renderer);
                }
            }

            // With 5 children and 2 habits, children 2–4 are hidden but kept, so a later longer
            // list can show them again.
            for (int i = examples.Count; i < Holder.Children.Count; i++)
            {
                Holder.Children[i].IsVisible = false;
            }
        }

        private void OnSelectedHabitWrapper(object sender, HabitWrapper habitWrapper)
        {
            // Re-raised with this holder as sender instead of the individual renderer.
            OnSelectedHabit?.Invoke(this, habitWrapper);
        }
    }
}
